/*
 * Chooses the first screen at startup from credentials kept in the device's secure storage. The
 * constructor starts an unawaited check that ensures a device identifier exists and then reads the
 * stored username and password. Without both, it loads application parameters and opens the login
 * page. With both, it picks the testing or production endpoint and token from the username suffix,
 * loads parameters from that endpoint, and tries a silent login, opening the app list on success
 * and the login page otherwise. Errors are logged and end on the login page.
 */
using EltaNia.Helpers;
using EltaNia.Services;
using Newtonsoft.Json;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace EltaNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutoLoginPage : ContentPage
    {
        public AutoLoginPage()
        {
            InitializeComponent();
            // Not awaited, so the constructor returns before the check finishes; the method
            // catches its own exceptions, since an async void method cannot report them to its
            // caller.
            CheckAutoLogin();
        }

        private async void CheckAutoLogin()
        {
            try
            {
                // CheckUid logs and swallows its own errors, so a storage failure does not stop
                // the login flow.
                await CheckUid();

                string username = await SecureStorage.GetAsync(NotificationHelper.USERNAME);
                string password = await SecureStorage.GetAsync(NotificationHelper.PASSWORD);

                // Null and empty count alike as missing; parameters are then fetched with whatever
                // BASE_URL Session already held.
                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                {
                    await GetApplicationParameter(Navigation);
                    await Navigation.PushModalAsync(new LoginPage());
                    return;
                }

                // For example, "ana.testing" selects the testing pair and "ana" selects
                // production; EndsWith(string) compares using the current culture.
                if (username.EndsWith(".testing"))
                {
                    Session.BASE_URL = "https://testing.api.example/api/";
                    Session.API_TOKEN = "<API_TOKEN_TESTING>";
                }
                else
                {
                    Session.BASE_URL = "https://production.api.example/api/";
                    Session.API_TOKEN = "<API_TOKEN_PRODUCTION>";
                }

                // Runs after the endpoint switch so parameters come from the chosen environment,
                // and before the login attempt.
                await GetApplicationParameter(Navigation);

                // Si ya hay getion automatica llamo a la página principal
                if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                {
                    // Si puede hacer login voy a la home
                    if (await LoginPage.Login(username, password, false, true, true, null))
                    {
                        await Navigation.PushModalAsync(new ListAppPage());
                    }
                    else // Si no puede hace login manda a login
                    {
                        await Navigation.PushModalAsync(new LoginPage());
                    }
                }
                else // Sino llamo a la página de login
                {
                    await Navigation.PushModalAsync(new LoginPage());
                }
            }
            catch (Exception e)
            {
                // Session.User can still be null before any login, so a blank UserClient supplies
                // the username.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "AutoLoginPage", "CheckAutoLogin", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                await Navigation.PushModalAsync(new LoginPage());
            }
        }

        private async Task CheckUid()
        {
            try
            {
                string uuid = await SecureStorage.GetAsync(NotificationHelper.UID);

                if (string.IsNullOrEmpty(uuid))
                {
                    // Writes a new GUID only when none is stored, so the identifier stays the same
                    // across launches.
                    await SecureStorage.SetAsync(NotificationHelper.UID, Guid.NewGuid().ToString());
                }
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "AutoLoginPage", "CheckUid", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        public static async Task GetApplicationParameter(INavigation Navigation)
        {
            try
            {
                var jsonApplicationParameter = await ServiceClient.GetData("SharedWS/GetApplicationParameter", Navigation, true);

                if (!string.IsNullOrEmpty(jsonApplicationParameter))
                {
                    var responseAppParameter = JsonConvert.DeserializeObject<WSResponse>(jsonApplicationParameter);

                    // Only the first ListData element is used, its text parsed again as a list; an
                    // empty ListData ends in the catch, leaving earlier ApplicationParameters
                    // unchanged.
                    if (responseAppParameter.IsValid)
                        Session.ApplicationParameters = JsonConvert.DeserializeObject<List<ApplicationParameter>>(responseAppParameter.RequestAcceptedInfo.ListData.FirstOrDefault().ToString());
                }
            }
            catch (Exception e)
            {
                // Failures are logged and swallowed, so callers carry on without fresh parameters.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "AutoLoginPage", "GetApplicationParameter", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
    }
}
