/*
 * A popup that searches the current app's records on the server and returns the one the user
 * picks. Construction sets the fixed Italian texts and focuses the search box. A search tap checks
 * the text length, then runs an async request whose JSON reply is turned into a list of
 * ObjectDetail without duplicate RowKeys. Tapping a row raises OnOpenRecord with that record and
 * the actions given at construction, then closes the popup. Every handler catches exceptions and
 * sends them to the Logger instead of rethrowing.
 */
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Services;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectRecordPopup : PopupPage
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used; it is handed unchanged to
        /// OnOpenRecord subscribers.
        /// </summary>
        List<CalbeVo.Action> _listActions;

        /// <summary>
        /// Subscribers get the chosen record together with the action list held by this popup.
        /// </summary>
        public delegate void OpenRecord(ObjectDetail record, List<CalbeVo.Action> listActions);
        public event OpenRecord OnOpenRecord;

        public SelectRecordPopup()
        {
            InitializeComponent();

            labelTitle.Text = "Seleziona record";
            entrySearch.Placeholder = "Inserire almeno 4 caratteri";
            labelNoResult.Text = "Non è stato trovato alcun record";

            // Focus returns a bool that is discarded here.
            _ = entrySearch.Focus();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the XAML controls and texts are set up
        /// before the actions are stored.
        /// </summary>
        public SelectRecordPopup(List<CalbeVo.Action> listActions) : this()
        {
            _listActions = listActions;
        }

        async void OnCloseTapped(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        void OnSearchTapped(object sender, EventArgs e)
        {
            try
            {
                // Null counts as empty and spaces at either end are ignored, so "  ab " gives
                // length 2 and shows the toast. The untrimmed text is what gets sent to the
                // search.
                if ((entrySearch.Text ?? string.Empty).Trim().Length < 4)
                {
                    DependencyService.Get<IGetToast>().GetToast("Inserire almeno 4 caratteri", string.Empty);
                    return;
                }

                GetListRecord(entrySearch.Text);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, GetType().Name, nameof(OnSearchTapped),
                    string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it, and its exceptions only reach its own
        /// catch block.
        /// </summary>
        async void GetListRecord(string searchText)
        {
            // Starts true and is cleared only when at least one record is built. An empty reply,
            // an invalid response, no data or an exception therefore all end with the no-result
            // panel.
            bool isNoResultVisible = true;

            try
            {
                // Both result areas are hidden and the spinner is shown while the request runs;
                // the finally block restores them.
                listView.IsVisible = false;
                stackNoResult.IsVisible = false;

                indicator.IsRunning = true;
                stackIndicator.IsVisible = true;

                var getAllUserAppContentRequest = new GetAllUserAppContentRequest(
                    Session.AppWithValues.App.Guid,
                    1, 30,
                    false,
                    default,
                    default, searchText);

                var responseString =
                    await ServiceClient.SendData("DataWS/GetAllUserAppContent", getAllUserAppContentRequest, Navigation, false);

                if (!string.IsNullOrEmpty(responseString))
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(responseString);

                    if (response.IsValid)
                    {
                        if (response.RequestAcceptedInfo.ListData.Count > 0)
                        {
                            // Only the first ListData entry is read, and it is parsed again from
                            // its string form as an AppContentPlusImagesAndCount.
                            var appContentPlusImagesAndCount =
                                JsonConvert.DeserializeObject<AppContentPlusImagesAndCount>(response.RequestAcceptedInfo.ListData.FirstOrDefault().ToString());

                            var listObjectDetail = new List<ObjectDetail>();

                            foreach (var item in appContentPlusImagesAndCount.ListAppContentPlusImages)
                            {
                                // Keeps the first item for each RowKey. Items with keys A, B, A
                                // give two records.
                                if (!listObjectDetail.Any(x => x.RowKey.Equals(item.RowKey)))
                                {
                                    // The unread-notification count comes from the local SQLite
                                    // store for this app, user and record.
                                    var notificationCounter = SqlLiteService.GetInstance.CountNotification(Session.AppWithValues.App.Guid, Session.User.Guid, item.RowKey);

                                    // Attachments that came from the server are flagged as online.
                                    item.ListURI.ForEach(x => x.IsOnline = true);
                                    item.ListAudio.ForEach(x => x.IsOnline = true);

                                    listObjectDetail.Add(new ObjectDetail(item.RowKey, JsonConvert.DeserializeObject<SavedObject>(item.AppContent), item.ListURI,
                                    Session.GetHexFromColor(Session.GetColor(ColorStyle.TextColor, false)),
                                    false, -1, item.ListAudio, item.ListVideo, item.AllowModify,
                                    notificationCounter, item.CreationDate, new List<FileDescription>(),
                                    new List<FileDescription>(),
                                    item.GDPR1, item.GDPR2, item.GDPR3, item.ListGDPRDetail,
                                    item.StateId, item.StateDescription));
                                }
                            }

                            listView.ItemsSource = null;
                            listView.ItemsSource = listObjectDetail;
                            // Sizes the list to fit its rows: a RowHeight of 60 and 3 records give
                            // 60 × 3 + 5 = 185.
                            listView.HeightRequest = listView.RowHeight * listObjectDetail.Count + 5;

                            isNoResultVisible = listObjectDetail.Count <= 0;
                        }
                        else
                        {
                            DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare", "");
                        }
                    }
                    else
                    {
                        DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare", "");
                    }
                }
                else
                {
                    DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare", "");
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, GetType().Name, nameof(GetListRecord),
                    string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // Runs on every path, including after a logged exception, so the spinner never
                // stays visible.
                indicator.IsRunning = false;
                stackIndicator.IsVisible = false;

                if (isNoResultVisible)
                {
                    listView.IsVisible = false;
                    stackNoResult.IsVisible = true;
                }
                else
                {
                    stackNoResult.IsVisible = false;
                    listView.IsVisible = true;
                }
            }
        }

        async void OnRecordTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // e.Item becomes null if it is not an ObjectDetail. Subscribers run before the
                // popup is removed.
                OnOpenRecord(e.Item as ObjectDetail, _listActions);

                await Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, GetType().Name, nameof(OnRecordTapped),
                    string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
    }
}
