/*
 * Drives the login screen: it labels the form, checks the two fields, and signs the user in
 * through the static Login method, which the tap handler calls and which can also be called with
 * no page behind it. Login chooses the test or live endpoint from the username, loads the app
 * parameters, posts the credentials and, on success, fills Session with the user and both JWTs.
 * Login also saves or wipes the stored credentials and opens ListAppPage. Every handler catches
 * its own exceptions and sends them to Logger with the page and method names, so no error leaves
 * an event handler.
 */
using EltaNia.Helpers;
using EltaNia.Popup;
using EltaNia.Services;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using CalbeVo;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Passed to Login as its isFromAutoLogin argument; when true, credentials are saved even
        /// with the switch off.
        /// </summary>
        bool isFromAutoLogin = false;

        /// <summary>
        /// Sets every image from embedded resources and sets the Italian or English texts in code,
        /// not in XAML.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();

            imageInfo.Source = ImageSource.FromResource("EltaNia.Images.info.png");
            labelLogin.Text = "Login";
            #region -------------- Image --------------

            imageUsername.Source = ImageSource.FromResource("EltaNia.Images.email.png");
            imagePassword.Source = ImageSource.FromResource("EltaNia.Images.lock.png");
            imageLogo.Source = ImageSource.FromResource("EltaNia.Images.logo.png");
            imageWrite.Source = ImageSource.FromResource("EltaNia.Images.TorvaVioScritta.png");

            #endregion 


            #region -------------- Placeholder --------------
            entryUsername.Placeholder = "Email";
            entryPassword.Placeholder = "Password";
            #endregion


            labelMemorize.Text = "Memorizza credenziali";

            #region -------------- New Registration And Other --------------
            labelRegistration.Text = "Crea account";
            labelRecoveryPassword.Text = "Hai dimenticato la password?";


            #endregion

            // Starts checked, so credentials are saved unless the user turns this off.
            switchMemorize.IsChecked = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Shows the logo whose URL is kept in SecureStorage, or the embedded logo when that entry
        /// is missing or empty.
        /// </summary>
        private async void LoadLogo()
        {
            try
            {
                if(!string.IsNullOrEmpty(await SecureStorage.GetAsync(NotificationHelper.URL_LOGO)))
                {
                    // The stored string becomes an ImageSource through its implicit string
                    // conversion.
                    imageLogo.Source = await SecureStorage.GetAsync(NotificationHelper.URL_LOGO);
                }
                else
                {
                    imageLogo.Source = ImageSource.FromResource("EltaNia.Images.logo.png");
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoginPage", "LoadLogo", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Replaces Session.Style with the style JSON kept in SecureStorage, or with a default
        /// AppStyleColor when nothing is stored.
        /// </summary>
        private async void CheckColor()
        {
            try
            {
                string storageStyleString = await SecureStorage.GetAsync(NotificationHelper.STYLE);
                AppStyleColor style = new AppStyleColor();
                if (!string.IsNullOrEmpty(storageStyleString))
                {
                    style = JsonConvert.DeserializeObject<AppStyleColor>(storageStyleString);
                }
                Session.Style = style;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoginPage", "CheckColor", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        void OnCodeTextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Locks the page while Login runs and unlocks it in finally, so failed or refused attempts
        /// can be retried.
        /// </summary>
        async void OnLoginClicked(object sender, EventArgs e)
        {
            try
            {
                // Disabling the whole page blocks a second tap while the request is in flight.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsEnabled = false;
                    indicator.IsVisible = true;
                    indicator.IsRunning = true;
                });

                // Whitespace-only input counts as empty; the username is trimmed below, while the
                // password is sent exactly as typed.
                if (string.IsNullOrWhiteSpace(entryUsername.Text) || string.IsNullOrWhiteSpace(entryPassword.Text))
                {
                    DependencyService.Get<IGetToast>().GetToast("Compilare tutti i campi!");
                }
                else
                {
                    string username = entryUsername.Text.Trim();
                    string password = entryPassword.Text;
                    var result = await Login(username, password, switchMemorize.IsChecked, isFromAutoLogin, false, Navigation);
                    // The fields are cleared only on success, so a refused attempt keeps the text
                    // for correction.
                    if (result)
                    {
                        entryUsername.Text = string.Empty;
                        entryPassword.Text = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoginPage", "OnLoginClicked", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = false;
                    indicator.IsVisible = false;
                    IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Returns true only when the server accepts the credentials. Every other path shows a
        /// toast and returns false: no network, empty response, refusal or exception. isFromApp or
        /// a null Navigation skips opening ListAppPage.
        /// </summary>
        public static async Task<bool> Login(string username, string password, bool isSwitchToggled, bool isFromAutoLogin, bool isFromApp, INavigation Navigation = null)
        {
            try
            {
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    DependencyService.Get<IGetToast>().GetToast(NotificationHelper.NO_INTERNET_CONNECTION);
                    return false;
                }

                string usernameLocalStorage = username;

                // "mario.testing" selects the test endpoint and sends "mario" to the server. The
                // stored username keeps the suffix, so saved credentials log in to test again.
                // Replace strips every occurrence of ".testing", not just the trailing one.
                if (username.EndsWith(".testing"))
                {
                    Session.BASE_URL = "https://api-test.example/api/";
                    Session.API_TOKEN = "<TEST_API_TOKEN>";
                    username = username.Replace(".testing", "");
                }
                else
                {
                    Session.BASE_URL = "https://api-live.example/api/";
                    Session.API_TOKEN = "<LIVE_API_TOKEN>";
                }

                // Runs only after BASE_URL and API_TOKEN are set for the chosen environment, and
                // before the login request.
                await AutoLoginPage.GetApplicationParameter(Navigation);

                UserAppLoginRequest request = new UserAppLoginRequest(username, password);
                var response = await ServiceClient.SendData("AuthWS/UserAppLogin", request, Navigation, true);
                if (!string.IsNullOrEmpty(response))
                {
                    var result = JsonConvert.DeserializeObject<WSResponse>(response);
                    if (result.IsValid)
                    {
                        // ListData is read by position: entry 0 is the user JSON, entry 1 the
                        // access JWT, entry 2 the refresh JWT.
                        Session.User = JsonConvert.DeserializeObject<UserClient>(result.RequestAcceptedInfo.ListData.FirstOrDefault().ToString());
                        Session.AccessJWT = result.RequestAcceptedInfo.ListData.ElementAtOrDefault(1).ToString();
                        Session.RefreshJWT = result.RequestAcceptedInfo.ListData.ElementAtOrDefault(2).ToString();
                        // The username saved here is the untrimmed-of-suffix form kept in
                        // usernameLocalStorage, not the one sent to the server.
                        if (isSwitchToggled || isFromAutoLogin)
                        {
                            await SecureStorage.SetAsync(NotificationHelper.USERNAME, usernameLocalStorage);
                            await SecureStorage.SetAsync(NotificationHelper.PASSWORD, password);
                        }
                        else
                        {
                            // Writing empty strings overwrites any credentials saved by an earlier
                            // login.
                            await SecureStorage.SetAsync(NotificationHelper.USERNAME, string.Empty);
                            await SecureStorage.SetAsync(NotificationHelper.PASSWORD, string.Empty);
                        }
                        if (!isFromApp && Navigation != null)
                        {
                            await Navigation.PushModalAsync(new ListAppPage());
                        }
                        return true;
                    }
                    else
                    {
                        DependencyService.Get<IGetToast>().GetToast(result.RequestRefusedInfo.Message);

                        // Refusal code 501 also opens the expired-password popup for the username
                        // that was sent, after the refusal message is shown.
                        if (result.RequestRefusedInfo.Code.Equals(501))
                        {
                            await Navigation.PushPopupAsync(new ExpiredPasswordPopup(request.Username));
                        }
                    }
                }
                else
                {
                    DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare");
                }
                return false;
            }
            catch (Exception ex)
            {
                // The full exception text is shown to the user as a toast and then logged.
                DependencyService.Get<IGetToast>().GetToast(ex.ToString());
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoginPage", "Login(string username, string password, string code)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return false;
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the user can't go back from this
        /// page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            return true;
        }

        private async void OnInfoTapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushPopupAsync(new InfoPopup());
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoginPage", "OnInfoTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        private async void OnRegistrationTapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushModalAsync(new RegistrationPage());
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoginPage", "OnRegistrationTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        private async void OnRecoveryPasswordTapped(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PushPopupAsync(new RecoveryPasswordPopup());

            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoginPage", "OnRecoveryPasswordTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// The label tap toggles the same switch, so tapping the text works like tapping the
        /// checkbox.
        /// </summary>
        private void OnMemorizeTapped(object sender, EventArgs e)
        {
            try
            {
                switchMemorize.IsChecked = !switchMemorize.IsChecked;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoginPage", "OnMemorizeTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
    }
}
