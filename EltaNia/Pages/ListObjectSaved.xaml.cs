/*
 * Shows the current app's saved records to the signed-in user and keeps them uploaded. If the app
 * has its wizard flag set, it shows a two-column grid of custom actions instead of the record
 * list. The constructor styles the controls from Session and loads the logo and the unread-news
 * count. In list mode it then loads the list, either through OnConnectivityChanged (upload first,
 * then InitializeList) or straight through InitializeList when isGoingOnline is true. It moves the
 * session-wide connectivity handler onto this instance and starts a five-minute upload timer that
 * stops once a STOP_TIMER_UPLOAD message clears _uploadRecord. CheckFooterVisible and
 * ValidateFilter use the paging fields and filter controls that the list loading shares.
 */
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Popup;
using EltaNia.Services;
using EltaNia.UIControls;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EltaNia.Pages
{
    public partial class ListObjectSaved : ContentPage
    {
        #region Variables
        bool isRefreshing, isFilterVisible;
        List<ObjectDetail> List = new List<ObjectDetail>();
        /// <summary>
        /// pageSize and pageNumber drive the page count in CheckFooterVisible; monthRange is how
        /// many months before now the default date filter starts.
        /// </summary>
        int pageSize = 10, pageNumber = 1, monthRange = 1;
        /// <summary>
        /// Filter values captured at construction, kept so the filter's starting state is known
        /// after the user edits the controls.
        /// </summary>
        string _filterTextInitial = string.Empty;
        DateTime dateFromInitial;
        DateTime dateToInitial;
        /// <summary>
        /// Set true in the constructor and false by the STOP_TIMER_UPLOAD message; the five-minute
        /// upload timer returns this value, so it stops on its next tick after the message.
        /// </summary>
        bool _uploadRecord;
        /// <summary>
        /// Controls the blinking of the add icon; it is set true only when the page opens with no
        /// saved records.
        /// </summary>
        bool _isTimerStarted;
        /// <summary>
        /// Static so a later instance of the page can find and unsubscribe the handler that an
        /// earlier instance registered.
        /// </summary>
        static ListObjectSaved connectivityPage;
        #endregion

        public ICommand RefreshCommand { get; }
        /// <summary>
        /// Raises a property change so the bound pull-to-refresh indicator follows the value.
        /// </summary>
        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }

        public string TextColorList { get; set; }

        public string MyTextColor
        {
            get => "#32a834";
        }

        #region Constructors
        /// <summary>
        /// isGoingOnline true loads the list directly instead of running the upload-then-reload
        /// path first.
        /// </summary>
        public ListObjectSaved(bool isGoingOnline = false)
        {
            try
            {
                InitializeComponent();

                _uploadRecord = true;

                RefreshCommand = new Command(ExecuteRefreshCommand);

                // The page binds to itself, so the XAML reaches RefreshCommand, IsRefreshing,
                // TextColorList and MyTextColor on this instance.
                BindingContext = this;

                #region Style
                dateFilterFrom.TextColor = Session.GetColor(ColorStyle.TextColor);
                labelDateSeparato.TextColor = Session.GetColor(ColorStyle.TextColor);
                dateFilterTo.TextColor = Session.GetColor(ColorStyle.TextColor);
                entryFilter.TextColor = Session.GetColor(ColorStyle.TextColor);
                entryFilter.PlaceholderColor = Session.GetColor(ColorStyle.TextColor);
                frameFilter.BorderColor = Session.GetColor(ColorStyle.TextColor);
                labelInfo.TextColor = Session.GetColor(ColorStyle.TextColor);
                #endregion

                TextColorList = Session.Style.TextColor;              

                labelTitle.Text = Session.AppWithValues.App.Code;

                imageCloseApp.Source = ImageSource.FromResource("EltaNia.Images.cancel.png");
                imageCloseAppWizard.Source = ImageSource.FromResource("EltaNia.Images.cancel.png");

                imageContacts.Source = ImageSource.FromResource("EltaNia.Images.contacts.png");
                imageContactsWizard.Source = ImageSource.FromResource("EltaNia.Images.contacts_white.png");

                imageNews.Source = ImageSource.FromResource("EltaNia.Images.notification.png");
                imageNewsWizard.Source = ImageSource.FromResource("EltaNia.Images.notification_white.png");

                imageAdd.Source = ImageSource.FromResource("EltaNia.Images.add.png");

                imageUser.Source = ImageSource.FromResource("EltaNia.Images.user_white.png");
                imageUserWizard.Source = ImageSource.FromResource("EltaNia.Images.user_white.png");

                imageSearch.Source = ImageSource.FromResource("EltaNia.Images.search.png");
                imageFilter.Source = ImageSource.FromResource("EltaNia.Images.filter_blk.png");

                labelInfo.Text = "Clicca qui per iniziare l'attività";
                imageInfo.Source = ImageSource.FromResource("EltaNia.Images.contract.png");

                imageCancelTextFilter.Source = ImageSource.FromResource("EltaNia.Images.cancel_gray.png");

                imageOnline.Source = ImageSource.FromResource("EltaNia.Images.online.png");
                imageOffline.Source = ImageSource.FromResource("EltaNia.Images.offline.png");
                imageUploadAll.Source = ImageSource.FromResource("EltaNia.Images.upload_white.png");
                imageScrollMore.Source = ImageSource.FromResource("EltaNia.Images.scroll_more.png");

                // With monthRange = 1 the default range starts one month before now and ends at
                // the To picker's current date; both ends are stored as the initial values.
                dateFilterFrom.Date = DateTime.Now.AddMonths(-monthRange);
                dateFromInitial = dateFilterFrom.Date;
                dateToInitial = dateFilterTo.Date;

                entryFilter.Placeholder = "Testo di ricerca...";

                // The first counter shows the session's saved count; the second counts the records
                // stored locally in SQLite for this app and user.
                labelCounter.Text = Session.AppWithValues.CountSave.ToString();
                labelCounterOffline.Text = Services.SqlLiteService.GetInstance.CountRecords(Session.AppWithValues.App.Guid, Session.User.Guid).ToString();
                imageContacts.IsVisible = Session.AppWithValues.App.AddressBookEnabled;

                badgeNews.HideComponent();
                badgeNewsWizard.HideComponent();

                LoadLogo();

                GetNewsCounter();

                // Wizard mode builds only the custom-action grid; the list load, connectivity
                // handler, upload timer and blinking icon are all skipped.
                if (Session.AppWithValues.App.IsWizardActivate)
                {
                    gridParentRecord.IsVisible = false;
                    gridParentWizard.IsVisible = true;

                    LoadCustomAction();
                }
                else
                {
                    gridParentRecord.IsVisible = true;
                    gridParentWizard.IsVisible = false;

                    // carica la lista
                    // nel caso di una nuova select dalla lista dei server
                    // per evitare crash
                    if (!isGoingOnline)
                    {
                        OnConnectivityChanged(null,null);
                    }
                    else
                    {
                        InitializeList();
                    }

                    // One handler is registered per session: building this page again moves it
                    // from the page before to this one, so a network change uploads once and
                    // reloads the page that is showing.
                    if (Session.HasConnectivityEvent)
                    {
                        // The static must be assigned before the flag is set to true below, so
                        // that the next instance finds a page to unsubscribe.
                        Connectivity.ConnectivityChanged -= connectivityPage.OnConnectivityChanged;
                    }
                    connectivityPage = this;
                    Connectivity.ConnectivityChanged += OnConnectivityChanged;
                    Session.HasConnectivityEvent = true;

                    // Registered against this page; once the message arrives, the upload timer
                    // ends on its next tick.
                    MessagingCenter.Subscribe<object>(this, NotificationHelper.STOP_TIMER_UPLOAD, sender =>
                    {
                        _uploadRecord = false;
                    });

                    // The first tick comes five minutes after start. An exception is logged, and
                    // the timer still continues while _uploadRecord stays true.
                    Device.StartTimer(TimeSpan.FromMinutes(5), () =>
                    {
                        try
                        {
                            if (!_uploadRecord)
                                return false;

                            OnConnectivityChanged(null, null);
                        }
                        catch (Exception x)
                        {
                            Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "ListObjectSaved Timer", string.Empty, x.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                        }

                        return _uploadRecord;
                    });

                    // The blinking add icon starts only when neither the list nor the session
                    // count shows any saved record at this point in construction.
                    if (List.Count == 0 && Session.AppWithValues.CountSave == 0)
                    {
                        _isTimerStarted = true;
                        StartTimerUI();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "ListObjectSaved", "ListObjectSaved", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        #endregion
        /// <summary>
        /// OnListViewRefreshing is called without waiting for it, and the refresh spinner is
        /// cleared right after the call returns.
        /// </summary>
        private void ExecuteRefreshCommand()
        {
            OnListViewRefreshing(null, null);
            IsRefreshing = false;
        }
        /// <summary>
        /// Pulses the add icon: each pulse fades it to 20% opacity over 2 s and back over 2 s. A
        /// pulse takes 4 s against a 4.5 s tick, so each one ends about 0.5 s before the next
        /// begins.
        /// </summary>
        private void StartTimerUI()
        {
            try
            {
                // timer lampeggiante
                Device.StartTimer(TimeSpan.FromSeconds(4.5), () =>
                {
                    if (!_isTimerStarted)
                        return false;

                    // The animation is posted to the main thread, because view animations must run
                    // on the UI thread.
                    _ = Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await imageAdd.FadeTo(.2, 2000);
                            await imageAdd.FadeTo(1, 2000);
                        });
                    });

                    return _isTimerStarted;
                });

                // Runs the first pulse at once, because StartTimer's first tick comes only after
                // 4.5 s.
                _ = Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await imageAdd.FadeTo(.2, 2000);
                        await imageAdd.FadeTo(1, 2000);
                    });
                });
            }
            catch (Exception x)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "ListObjectSaved", "StartTimerUI", string.Empty, x.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Event handler, also called by the constructor and the five-minute timer. The finally
        /// block makes InitializeList run in every outcome: no internet, the transmission setting
        /// blocking the upload, a finished upload, or an exception, for example a null
        /// Session.User.
        /// </summary>
        public async void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            try
            {
                var profiles = Connectivity.ConnectionProfiles;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // Uploads when the user's setting is Always, or WifiOnly with a Wi-Fi profile
                    // present. With WifiOnly on mobile data alone, nothing is uploaded and the
                    // list is still reloaded.
                    if (Session.User.DataTransmissionType == (int)UserDataTransmissionType.Always ||
                        (Session.User.DataTransmissionType == (int)UserDataTransmissionType.WifiOnly && profiles.Any(x => x == ConnectionProfile.WiFi)))
                    {
                        await UploadAll(false);
                    }
                }
            }
            catch (Exception x)
            {
                Logger.INSTANCE.SendLog(new Log(System.DateTime.Now, "ListObjectSaved", "OnConnectivityChanged", string.Empty, x.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                InitializeList();
            }
        }
        /// <summary>
        /// Shows the load-more footer while pages remain beyond pageNumber. The page count is a
        /// ceiling division of the session's saved count by pageSize. For example, CountSave 23
        /// with pageSize 10 gives 2 plus 1 for the remainder 3, so 3 pages; the footer shows on
        /// pages 1 and 2 and hides on page 3. A count of 0 gives 0 pages and hides the footer, and
        /// so does any error.
        /// </summary>
        void CheckFooterVisible()
        {
            try
            {
                int maxPage = Session.AppWithValues.CountSave / pageSize;

                if ((Session.AppWithValues.CountSave % pageSize) > 0)
                    maxPage++;

                if (maxPage > pageNumber)
                    stackFooter.IsVisible = true;
                else
                    stackFooter.IsVisible = false;
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "MaxNumPagesPagination", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                stackFooter.IsVisible = false;
            }
        }
        /// <summary>
        /// Fetches the unread-news count and sets the list badge and the wizard badge to the same
        /// state. Because the method is async void, the constructor continues without waiting for
        /// the answer.
        /// </summary>
        async void GetNewsCounter()
        {
            try
            {
                GetInfoContentRequest searchParam = new GetInfoContentRequest(Session.AppWithValues.App.Id, Session.AppWithValues.App.Guid, 1000000, 1, InfoContentState.Active, System.DateTime.Now,
                                                                              System.DateTime.Now, string.Empty);
                string TextResponseWS = await ServiceClient.SendData("DataWS/CountNotReadInfoContent", searchParam, Navigation, false);

                if (!string.IsNullOrEmpty(TextResponseWS))
                {
                    WSResponse ResponseWS = JsonConvert.DeserializeObject<WSResponse>(TextResponseWS);

                    // The count is read from the first item of the response's data list; an
                    // invalid response or an empty list hides both badges.
                    if (ResponseWS.IsValid && ResponseWS.RequestAcceptedInfo.ListData.Count > 0 && !string.IsNullOrEmpty(ResponseWS.RequestAcceptedInfo.ListData.FirstOrDefault().ToString()))
                    {
                        // A value that cannot be parsed leaves counter at 0, which hides the
                        // badges like a count of zero.
                        int.TryParse(ResponseWS.RequestAcceptedInfo.ListData.FirstOrDefault().ToString(), out int counter);

                        if (counter > 0)
                        {
                            badgeNews.SetText(counter.ToString());
                            badgeNews.ShowComponent();
                            badgeNewsWizard.SetText(counter.ToString());
                            badgeNewsWizard.ShowComponent();
                        }
                        else
                        {
                            badgeNews.SetText(string.Empty);
                            badgeNews.HideComponent();
                            badgeNewsWizard.SetText(string.Empty);
                            badgeNewsWizard.HideComponent();
                        }
                    }
                    else
                    {
                        badgeNews.HideComponent();
                        badgeNewsWizard.HideComponent();
                    }
                }
                else
                {
                    badgeNews.HideComponent();
                    badgeNewsWizard.HideComponent();
                }
            }
            catch (Exception e)
            {
                badgeNews.HideComponent();
                badgeNewsWizard.HideComponent();
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "ListObjectSaved", "GetNewsCounter", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Reads the logo URL from secure storage and applies it to both the list logo and the
        /// wizard logo. If no URL is stored, both logos are left as they are. An invalid URL makes
        /// the Uri constructor throw, and the exception is logged.
        /// </summary>
        async void LoadLogo()
        {
            try
            {
                if (!string.IsNullOrEmpty(await SecureStorage.GetAsync(NotificationHelper.URL_LOGO)))
                {
                    imageLogo.Source = ImageSource.FromUri(new Uri(await SecureStorage.GetAsync(NotificationHelper.URL_LOGO)));
                    imageLogo.IsVisible = true;

                    imageLogoWizard.Source = ImageSource.FromUri(new Uri(await SecureStorage.GetAsync(NotificationHelper.URL_LOGO)));
                    imageLogoWizard.IsVisible = true;
                }
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "LoadLogo", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Deserializes the app's custom actions and places each one in a two-column grid. Even
        /// indexes start a new row in column 0, and odd indexes go to column 1: index 0 goes to
        /// (0,0), 1 to (1,0), 2 to (0,1), 3 to (1,1).
        /// </summary>
        void LoadCustomAction()
        {
            try
            {
                List<CustomAction> listAction = JsonConvert.DeserializeObject<List<CustomAction>>(Session.AppWithValues.App.ListCustomActions);
                int row = -1;
                int column;
                for (int idx = 0; idx < listAction.Count; idx++)
                {
                    if ((idx % 2) == 0)
                    {
                        row = row + 1;
                        column = 0;
                    }
                    else
                        column = 1;

                    CustomActionUI c = new CustomActionUI(listAction[idx]);
                    // Each tile reports taps to CustomActionUI_OnItemTapped, which reacts to the
                    // tapped action's first step.
                    c.OnItemTapped += CustomActionUI_OnItemTapped;

                    gridCustomAction.Children.Add(c, column, row);
                }
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "LoadCustomAction", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Dispatches a custom action by the type of its first step. New opens the add flow. Edit
        /// opens a popup to pick a saved record, and the picked record is opened with the remaining
        /// steps. Other types do nothing. The page is disabled while the method runs so that
        /// repeated taps are blocked. It is enabled again in the finally block once the popup has
        /// been pushed, not when the popup closes.
        /// </summary>
        async void CustomActionUI_OnItemTapped(CustomAction customAction)
        {
            try
            {
                if (customAction.ListActions.Count == 0)
                {
                    DependencyService.Get<IGetToast>().GetToast("Non sono presenti azioni configurate", string.Empty, false);
                    return;
                }

                IsEnabled = false;

                CalbeVo.Action mainActionChecked = customAction.ListActions.FirstOrDefault();
                // The list has at least one element here, but that element can be null. A default
                // Action stands in for it, and its Type selects the branch below.
                if (mainActionChecked == null)
                {
                    mainActionChecked = new CalbeVo.Action();
                }

                // The action's own list is copied first, so removing the first step does not
                // change the CustomAction that the tile holds.
                List<CalbeVo.Action> listActions = new List<CalbeVo.Action>(customAction.ListActions);

                // The list is known to hold at least one item here; what remains are the follow-up
                // steps passed on to the opened record.
                listActions.RemoveAt(0);

                switch (mainActionChecked.Type)
                {
                    case CustomActionType.New:

                        OnAddedTapped(null, null);

                        break;
                    case CustomActionType.Edit:

                        // apri popup lista oggetti salvati
                        SelectRecordPopup p = new SelectRecordPopup(listActions);
                        p.OnOpenRecord += (ObjectDetail record, List<CalbeVo.Action> actions) =>
                        {
                            OnOpenTapped(record, actions);
                        };
                        await Navigation.PushPopupAsync(p);

                        break;
                }
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "CustomActionUI_OnItemTapped", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                IsEnabled = true;
            }
        }
        /// <summary>
        /// Returns false and shows a toast when the filter cannot be applied. Blank or
        /// whitespace-only text passes. Any other text needs at least 2 characters, so "a" fails
        /// and "ab" passes. The From date may equal the To date, but not come after it. Any
        /// exception is logged and also returns false.
        /// </summary>
        bool ValidateFilter()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(entryFilter.Text ?? string.Empty))
                {
                    if ((entryFilter.Text ?? string.Empty).Length < 2)
                    {
                        DependencyService.Get<IGetToast>().GetToast("Inserire almeno 2 caratteri per la ricerca.", "", false);

                        return false;
                    }
                }

                if (dateFilterFrom.Date > dateFilterTo.Date)
                {
                    DependencyService.Get<IGetToast>().GetToast("Intervallo di date non corretto", "", false);

                    return false;
                }

                return true;
            }
            catch (Exception x)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListObjectSaved", "ValidateFilter", string.Empty, x.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));

                return false;
            }
        }
    }
}
