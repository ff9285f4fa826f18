using Host;
using Server;
using System;
using System.IO;
using System.Threading.Tasks;
using EltaNia.Pages;
using EltaNia.Services;
using EltaNia.UIControls;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace EltaNia.Tests
{
    /// <summary>
    /// Each test gets its own back end, with the data of data.json, and its own phone data folder.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected BackEnd BackEnd { get; } = BackEnd.Start("http://127.0.0.1:0", Path.Combine(AppContext.BaseDirectory, "data.json"));
        protected string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "EltaNia.Tests", Guid.NewGuid().ToString());

        /// <summary>
        /// Each test is a fresh phone: what a new process would not remember is forgotten.
        /// </summary>
        protected AppTest()
        {
            SynchronizationContext.SetSynchronizationContext(PhoneHost.MainThread);
            foreach (string field in new[] { "instance", "db" })
            {
                typeof(SqlLiteService).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            typeof(Connectivity).GetField(nameof(Connectivity.ConnectivityChanged), BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Session.HasConnectivityEvent = false;
        }

        /// <summary>
        /// Starts the app on the phone, as the host does.
        /// </summary>
        protected Application StartApp()
        {
            return PhoneHost.Start(BackEnd.ApiAddress, DataFolder);
        }

        /// <summary>
        /// Types the credentials on the login page showing and taps "Login".
        /// </summary>
        protected static async Task LogIn(string username, string password)
        {
            LoginPage login = await Wait.ForPage<LoginPage>();
            Ui.Named<Entry>(login, "entryUsername").Text = username;
            Ui.Named<Entry>(login, "entryPassword").Text = password;
            Ui.Tap(Ui.Named<Label>(login, "labelLogin"));
        }

        /// <summary>
        /// The app list's cards, once that many show.
        /// </summary>
        protected static async Task<List<AppCardView>> Cards(ListAppPage page, int count)
        {
            await Wait.For(() => Ui.Descendants(page).OfType<AppCardView>().Count() == count);
            return Ui.Descendants(page).OfType<AppCardView>().ToList();
        }

        /// <summary>
        /// Logs in as Mario and opens the app of the card with this name.
        /// </summary>
        protected static async Task OpenApp(string name)
        {
            await LogIn("mario.rossi@example.com", "Password1!");
            ListAppPage page = await Wait.ForPage<ListAppPage>();
            await Wait.For(() => Ui.Descendants(page).OfType<Label>().Any(x => x.Text == name));
            Ui.Tap(Ui.Label(page, name));
        }

        /// <summary>
        /// Starts the app, opens Manutenzioni as Mario and taps "+" for a new record.
        /// </summary>
        protected async Task<MainPage> NewRecord()
        {
            StartApp();
            await OpenApp("Manutenzioni");
            Ui.Tap(Ui.Named<Image>(await Wait.ForPage<ListObjectSaved>(), "imageAdd"));
            return await Wait.ForPage<MainPage>();
        }

        public void Dispose()
        {
            // The stop resumes on the thread that asks for it, so it is asked off the main thread.
            // Disposing the server also lets go of the files it watches.
            Task.Run(async () =>
            {
                await BackEnd.App.StopAsync();
                await BackEnd.App.DisposeAsync();
            }).Wait();
        }
    }
}
