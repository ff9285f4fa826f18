/*
 * Shows the apps available to the signed-in user as cards that fade in, and opens one of them. The
 * constructor sets the texts and the footer visibility, then starts GetListApp even if setup
 * threw. GetListApp fetches the list from a developer or user web service, drops apps with no
 * layout for the current phone or tablet idiom, and builds one AppCardView per app. If one app
 * remains it is opened at once; otherwise CheckLocalStorage reopens the app whose code an earlier
 * selection stored. SelectApp fills Session with the chosen app, content and style, persists
 * style, logo and code to SecureStorage, and navigates onward.
 */
using EltaNia.Helpers;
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
using Xamarin.Forms.Xaml;

namespace EltaNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListAppPage : ContentPage
    {
        #region ATTRIBUTES

        /// <summary>
        /// Backing value for IsRefreshing; starts false so the pull-to-refresh spinner is hidden
        /// when the page opens.
        /// </summary>
        private bool isRefreshing = false;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Created in the constructor and reached from XAML through BindingContext = this; it runs
        /// ExecuteRefreshCommand.
        /// </summary>
        public ICommand RefreshCommand { get; }
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                // Raises the change by name so the bound refresh view sees the new value; the
                // string must match the property name.
                OnPropertyChanged("IsRefreshing");
            }
        }
        /// <summary>
        /// Replaced on every load, then narrowed to apps that have content for the current device
        /// idiom; the single-app shortcut and CheckLocalStorage read this filtered list.
        /// </summary>
        public List<AppPlusCustomValues> ListApp { get; set; }

        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Setup errors are logged and swallowed, and the finally block starts loading the list
        /// even when setup threw.
        /// </summary>
        public ListAppPage()
        {
            try
            {
                InitializeComponent();

                RefreshCommand = new Command(ExecuteRefreshCommand);

                //#1 Imposto testi
                labelTitle.Text = "Le mie app";
                imageAdd.Source = ImageSource.FromResource("EltaNia.Images.add.png");
                imageUser.Source = ImageSource.FromResource("EltaNia.Images.user_white.png");
                imageNoResult.Source = ImageSource.FromResource("EltaNia.Images.no-result.png");
                labelNoResult.Text = "Nessun risultato!";
                buttonRefresh.Text = "Cerca";
                labelRequestNewApp.Text = "Vuoi un app personalizzata?";

                // The support footer and the add icon appear only when the VisibleSupportEmail
                // parameter exists, parses as true and the user is neither DEVELOPER nor ADMIN
                // DEVELOPER; a missing user or user type counts as USER. FirstOrDefault cannot
                // yield null here because Any has already found a matching entry. Example: value
                // "True" with type USER shows both; "false", an unparsable value or type DEVELOPER
                // hides both.
                if (Session.ApplicationParameters.Any(x => x.KeyDict.Equals("VisibleSupportEmail")) && bool.TryParse(Session.ApplicationParameters.Where(x => x.KeyDict.Equals("VisibleSupportEmail")).FirstOrDefault().ValueDict, out var visibileSE) && visibileSE
                    && !((Session.User ?? new UserClient()).UserType ?? "USER").Equals("DEVELOPER") 
                     && !((Session.User ?? new UserClient()).UserType ?? "USER").Equals("ADMIN DEVELOPER"))
                {
                    stackFooter.IsVisible = true;
                    stackFooter.IsEnabled = true;

                    imageAdd.IsVisible = true;
                    imageAdd.IsEnabled = true;
                }
                else
                {
                    stackFooter.IsVisible = false;
                    stackFooter.IsEnabled = false;

                    imageAdd.IsVisible = false;
                    imageAdd.IsEnabled = false;
                }

                // Binding to the page itself lets the XAML reach RefreshCommand and IsRefreshing.
                BindingContext = this;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListAppPage", "ListAppPage", string.Empty, ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // GetListApp is async void, so the constructor returns at its first await while
                // loading continues.
                GetListApp();
            }
        }

        #endregion

        #region METHODS

        //#1 Recupero la lista di app dal server
        private async void GetListApp()
        {
            // Dims and disables the page and shows the indicator while loading; the finally block
            // undoes this on every path, including the early return after opening a single app.
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackParent.Opacity = 0.5;
                    stackParent.IsEnabled = false;

                    stackIndicator.IsVisible = true;
                    indicator.IsVisible = true;
                    indicator.IsRunning = true;
                });

                // Reset before the request so a failed load leaves an empty list rather than the
                // previous one.
                ListApp = new List<AppPlusCustomValues>();

                stackApps.Children.Clear();

                string response = string.Empty;

                // Developer user types read the DevWS endpoint and, further down, AppContentDev;
                // every other type reads AuthWS and AppContent. A null user or type counts as
                // USER.
                if (((Session.User ?? new UserClient()).UserType ?? "USER").Equals("DEVELOPER") || ((Session.User ?? new UserClient()).UserType ?? "USER").Equals("ADMIN DEVELOPER"))
                    response = await ServiceClient.GetData("DevWS/GetListApp", Navigation);
                else
                    response = await ServiceClient.GetData("AuthWS/GetListApp", Navigation);

                if (!string.IsNullOrEmpty(response))
                {
                    var wsResponse = JsonConvert.DeserializeObject<WSResponse>(response);
                    if (wsResponse.IsValid)
                    {
                        // The app list is the first entry of ListData, turned back into JSON text
                        // and read as a list of AppPlusCustomValues.
                        ListApp = JsonConvert.DeserializeObject<List<AppPlusCustomValues>>(wsResponse.RequestAcceptedInfo.ListData.FirstOrDefault().ToString());

                        //#2 Verifico se sono presenti i campi per il device selezionato
                        for (int i = 0; i < ListApp.Count; i++)
                        {
                            AppContent appContent;
                            if (((Session.User ?? new UserClient()).UserType ?? "USER").Equals("DEVELOPER") || ((Session.User ?? new UserClient()).UserType ?? "USER").Equals("ADMIN DEVELOPER"))
                                appContent = JsonConvert.DeserializeObject<AppContent>(ListApp[i].App.AppContentDev);
                            else
                                appContent = JsonConvert.DeserializeObject<AppContent>(ListApp[i].App.AppContent);

                            // Apps with no layout for this idiom are removed in place; i-- makes
                            // the next pass revisit the same index, which now holds the following
                            // app. Example: three apps on a phone with the middle one lacking
                            // AppSmartphone: index 1 is removed, i drops to 0 and rises to 1
                            // again, checking the former third app. Idioms other than Phone and
                            // Tablet keep every app.
                            if ((Device.Idiom == TargetIdiom.Phone && appContent.AppSmartphone == null) ||
                                (Device.Idiom == TargetIdiom.Tablet && appContent.AppTablet == null))
                            {
                                ListApp.RemoveAt(i);
                                i--;
                            }
                        }

                        //#2 Compongo la lista delle card
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Hidden while cards are added, shown again once they are all in
                            // place.
                            stackApps.IsVisible = false;
                        });

                        List<AppCardView> listCards = new List<AppCardView>();

                        foreach (var app in ListApp)
                        {
                            AppCardView cardView = new AppCardView(app);

                            // The tapped card's app comes in through the event, and the handler
                            // keeps the list and page disabled until SelectApp ends.
                            cardView.CardTapped += async (app) =>
                            {
                                stackApps.IsEnabled = false;
                                stackParent.Opacity = 0.5;
                                stackParent.IsEnabled = false;
                                stackIndicator.IsVisible = true;
                                indicator.IsVisible = true;
                                indicator.IsRunning = true;

                                // The page stays busy until the app is open.
                                await Task.Run(() =>
                                {
                                    // SelectApp touches UI and navigation, so it is marshalled to
                                    // the main thread; the returned task completes only when
                                    // SelectApp does.
                                    return Device.InvokeOnMainThreadAsync(async () =>
                                    {
                                        await SelectApp(app);
                                    });
                                });

                                // Restores the page after SelectApp returns, including when it
                                // returned early with a toast.
                                stackParent.Opacity = 1;
                                stackParent.IsEnabled = true;

                                stackIndicator.IsVisible = false;
                                indicator.IsVisible = false;
                                indicator.IsRunning = false;

                                stackApps.IsEnabled = true;
                            };

                            // Cards start transparent so the fade-in below can animate them to
                            // full opacity.
                            cardView.Opacity = 0;
                            stackApps.Children.Add(cardView);
                            listCards.Add(cardView);
                        }

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            stackApps.IsVisible = true;
                            // The empty-result panel shows only when no app survived the idiom
                            // filter.
                            stackNoResult.IsVisible = listCards.Count == 0;

                            foreach (var item in listCards)
                            {
                                // Each fade is awaited, so cards appear one after another: four
                                // cards take about two seconds in all.
                                await item.FadeTo(1, 500);
                            }
                        });

                        // A single usable app is opened directly and the stored-code check is
                        // skipped.
                        if (ListApp.Count == 1)
                        {
                            await SelectApp(ListApp.First());
                            return;
                        }

                        //#3 Verifico che non sia già stata selezionata un App
                        await CheckLocalStorage();
                    }
                    else
                    {
                        // The server refused the request; its message is shown as a toast.
                        DependencyService.Get<IGetToast>().GetToast(wsResponse.RequestRefusedInfo.Message, "");
                    }
                }
                else
                {
                    // An empty response gets a generic retry message.
                    DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare", "");
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListAppPage", "GetListApp", string.Empty, ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // Queued on the main thread like the opening step, so it runs after UI work
                // already queued there.
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackParent.Opacity = 1;
                    stackParent.IsEnabled = true;

                    stackIndicator.IsVisible = false;
                    indicator.IsVisible = false;
                    indicator.IsRunning = false;
                });
            }
        }

        //#2 Verifico che non sia già stata selezionata un App
        private async Task CheckLocalStorage()
        {
            // Reopens the app whose code SelectApp saved last time, if that code is still in the
            // filtered ListApp; no stored code or an unknown one leaves the list on screen. Errors
            // are logged, not rethrown.
            try
            {
                var code = await SecureStorage.GetAsync(NotificationHelper.CODE);
                if (!string.IsNullOrEmpty(code))
                {
                    if (ListApp.Any(x => x.App.Code.Equals(code)))
                    {
                        var readingApp = ListApp.Where(x => x.App.Code.Equals(code)).FirstOrDefault();
                        if(readingApp != null)
                        {
                            await SelectApp(readingApp);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListAppPage", "CheckLocalStorage", string.Empty, ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        //#3 Apro l'app selezionata
        private async Task SelectApp(AppPlusCustomValues item)
        {
            // Reached from a card tap, OnOpenTapped, the single-app shortcut and
            // CheckLocalStorage, so it repeats the idiom check rather than relying on the caller.
            try
            {
                AppContent appContent;
                if (((Session.User ?? new UserClient()).UserType ?? "USER").Equals("DEVELOPER") || ((Session.User ?? new UserClient()).UserType ?? "USER").Equals("ADMIN DEVELOPER"))
                    appContent = JsonConvert.DeserializeObject<AppContent>(item.App.AppContentDev);
                else
                    appContent = JsonConvert.DeserializeObject<AppContent>(item.App.AppContent);

                // Without configuration for this device the user is told and nothing in Session or
                // storage is changed.
                if ((Device.Idiom == TargetIdiom.Phone && appContent.AppSmartphone == null) ||
                    (Device.Idiom == TargetIdiom.Tablet && appContent.AppTablet == null))
                {
                    DependencyService.Get<IGetToast>().GetToast("Non è presente la configurazione per l'applicazione selezionata", "");
                    return;
                }

                // Session is set before the storage writes, so it holds the new app even if a
                // later step throws.
                Session.AppWithValues = item;
                Session.AppContent = appContent;

                // With no style text the stored style is cleared and Session.Style becomes a
                // default AppStyleColor.
                if (!string.IsNullOrEmpty(item.App.AppStyleColor))
                {
                    Session.Style = JsonConvert.DeserializeObject<AppStyleColor>(item.App.AppStyleColor);
                    await SecureStorage.SetAsync(NotificationHelper.STYLE, item.App.AppStyleColor);
                }
                else
                {
                    Session.Style = new AppStyleColor();
                    await SecureStorage.SetAsync(NotificationHelper.STYLE, string.Empty);
                }


                //#2 Aggiorno URL_LOGO e CODE
                // An app without a logo stores an empty address: the storage takes no null.
                await SecureStorage.SetAsync(NotificationHelper.URL_LOGO, Session.AppWithValues.App.UrlLogo ?? string.Empty);
                // This stored code is what CheckLocalStorage matches on the next load.
                await SecureStorage.SetAsync(NotificationHelper.CODE, item.App.Code);

                //#3 Recupero eventuali record salvati da caricare
                if (SqlLiteService.GetInstance.SelectRecords(Session.AppWithValues.App.Guid, Session.User.Guid).Count > 0)
                {
                    // Records saved locally for this app and user lead to a confirmation popup
                    // keyed LoadSavedRecord instead of the modal page.
                    await Navigation.PushPopupAsync(new ConfirmPopup("LoadSavedRecord", "Attenzione!",
                        "Sono presenti dei record in locale, vuoi caricarli sul server?", "Sì", "No")).ConfigureAwait(true);
                }
                else
                {
                    //#3 Mi sposto alla scermata principale
                    await Navigation.PushModalAsync(new ListObjectSaved());
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListAppPage", "SelectApp", string.Empty, ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        #endregion

        #region UTILS

        /// <summary>
        /// Opens the popup for requesting a custom app; failures are logged.
        /// </summary>
        private async void OnRequestNewAppTapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushPopupAsync(new RequestNewAppPopup()).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListAppPage", "OnRequestNewAppTapped", string.Empty, ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Opens the add-app popup; the add icon is visible only under the conditions set in the
        /// constructor.
        /// </summary>
        private async void OnAddTapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushPopupAsync(new AddAppPopup()).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListAppPage", "OnAddTapped", string.Empty, ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        private async void OnUserClicked(object sender, EventArgs e)
        {
            try
            {
                // Disables the page while the user popup is pushed; the finally block re-enables
                // it whether the push succeeds or throws.
                stackParent.IsEnabled = false;
                await Navigation.PushPopupAsync(new UserPopup()).ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListAppPage", "OnUserClicked", string.Empty, ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                stackParent.IsEnabled = true;
            }
        }
        /// <summary>
        /// Reloads the list; GetListApp catches and logs its own errors.
        /// </summary>
        private void OnListViewRefreshing(object sender, EventArgs e)
        {
            try
            {
                GetListApp();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListAppPage", "OnListViewRefreshing", string.Empty, ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        private async void OnOpenTapped(object sender, EventArgs e)
        {
            try
            {
                // The busy state is queued to the main thread from a worker task; the await ends
                // once it is queued, not once it is drawn.
                await Task.Run(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        stackApps.IsEnabled = false;
                        stackParent.Opacity = 0.5;
                        stackParent.IsEnabled = false;

                        stackIndicator.IsVisible = true;
                        indicator.IsVisible = true;
                        indicator.IsRunning = true;
                    });
                });

                // The tapped item arrives as the gesture's command parameter.
                var item = (e as TappedEventArgs).Parameter as AppPlusCustomValues;

                await SelectApp(item);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ListAppPage", "OnOpenTapped", string.Empty, ex.ToString(), string.Empty,
                    (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // Restores the page and the list on every path, mirroring the busy state set
                // above.
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackParent.Opacity = 1;
                    stackParent.IsEnabled = true;

                    stackIndicator.IsVisible = false;
                    indicator.IsVisible = false;
                    indicator.IsRunning = false;

                    stackApps.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// GetListApp returns at its first await, so the refresh spinner is cleared right away
        /// while the page's own indicator covers the rest of the load.
        /// </summary>
        private void ExecuteRefreshCommand()
        {
            OnListViewRefreshing(null, null);
            IsRefreshing = false;
        }

        /// <summary>
        /// Returning true consumes the back button, so it never leaves this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Each time the page appears it asks subscribers to stop the upload timer before the base
        /// handling runs.
        /// </summary>
        protected override void OnAppearing()
        {
            //#1 Chiedo stop timer upload
            MessagingCenter.Send<object>(this, NotificationHelper.STOP_TIMER_UPLOAD);

            base.OnAppearing();
        }

        #endregion
    }
}
