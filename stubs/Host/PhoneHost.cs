// Stand-in for the phone that hosts the app: it does what an Android platform project does at
// start (Xamarin.Forms platform services, the app's DependencyService implementations, the
// server setting) and no more. No renderer runs; pages are used through their own controls.
using EltaNia;
using EltaNia.Helpers;
using EltaNia.Services;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public static class PhoneHost
    {
        /// <summary>
        /// The toasts the app has shown, oldest first.
        /// </summary>
        public static List<string> Toasts { get; } = new List<string>();

        /// <summary>
        /// The phone's main thread, where the app runs.
        /// </summary>
        public static MainThread MainThread { get; } = new MainThread();

        /// <summary>
        /// Sets up the phone with its data in dataFolder and the back end at server
        /// ("http://127.0.0.1:PORT/api/"), then creates the app and starts it on the main thread.
        /// </summary>
        public static App Start(string server, string dataFolder)
        {
            return MainThread.Run(() => StartOnMainThread(server, dataFolder));
        }

        private static App StartOnMainThread(string server, string dataFolder)
        {
            Toasts.Clear();
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            Directory.CreateDirectory(dataFolder);
            Xamarin.Essentials.FileSystem.AppDataDirectory = dataFolder;
            ServiceClient.BaseAddress = server;

            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            DependencyService.RegisterSingleton<IGetToast>(new Toast());
            DependencyService.RegisterSingleton<IDatabaseConnection>(new DatabaseConnection());
            DependencyService.RegisterSingleton<IFileService>(new FileService());
            DependencyService.RegisterSingleton<IGetDirectory>(new GetDirectory());
            DependencyService.RegisterSingleton<IVideoConverter>(new VideoConverter());

            App app = new App();
            // As on the phone, a new main page takes the place of every page shown over the old one.
            app.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    while (app.MainPage.Navigation.ModalStack.Count > 0)
                    {
                        app.MainPage.Navigation.PopModalAsync(false);
                    }
                }
            };
            app.SendStart();
            return app;
        }

        /// <summary>
        /// The page on top: the last modal page pushed, else the main page.
        /// </summary>
        public static Page ShowingPage
        {
            get
            {
                Page main = Application.Current?.MainPage;
                return main?.Navigation.ModalStack.LastOrDefault() ?? main;
            }
        }

        private class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !MainThread.IsCurrent;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => MainThread.Post(_ => action(), null);

            public Ticker CreateTicker() => new PhoneTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 12;
                    case NamedSize.Medium: return 14;
                    case NamedSize.Large: return 18;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (HttpClient client = new HttpClient())
                {
                    return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
                }
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();

            public void OpenUriAction(Uri uri) => Console.WriteLine($"Open: {uri}");

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => MainThread.Post(state =>
                {
                    if (callback())
                    {
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    }
                    else
                    {
                        timer.Dispose();
                    }
                }, null), null, interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication()
            {
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        }

        /// <summary>
        /// The app's private files (Xamarin.Forms keeps its image cache there), in the data folder.
        /// </summary>
        private class AppStore : IIsolatedStorageFile
        {
            private static string Full(string path) => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "store", path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        private class PhoneTicker : Ticker
        {
            private Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => MainThread.Post(state => SendSignals(), null), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        private class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private class Toast : IGetToast
        {
            public void GetToast(string message, string title = "", bool delayLong = false)
            {
                Toasts.Add(message);
                Console.WriteLine($"Toast: {message}");
            }
        }

        private class DatabaseConnection : IDatabaseConnection
        {
            public SQLiteConnection DbConnection() => new SQLiteConnection(Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "EltaNia.db3"));
        }

        private class FileService : IFileService
        {
            public string SaveFile(string name, Stream data, string location = "temp")
            {
                string folder = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, location);
                Directory.CreateDirectory(folder);
                string path = Path.Combine(folder, name);
                using (FileStream file = File.Create(path))
                {
                    data.CopyTo(file);
                }
                return path;
            }
        }

        /// <summary>
        /// The app's folder for its records' media, with the Foto, Audio and Video folders that
        /// the app copies into; the path ends with a separator.
        /// </summary>
        private class GetDirectory : IGetDirectory
        {
            public string GetDirectoryPath(string appGuid)
            {
                string folder = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, appGuid);
                foreach (string media in new[] { "Foto", "Audio", "Video" })
                {
                    Directory.CreateDirectory(Path.Combine(folder, media));
                }
                return folder + "/";
            }
        }

        /// <summary>
        /// The phone's converter writes a playable copy; here the copy is the same file.
        /// </summary>
        private class VideoConverter : IVideoConverter
        {
            public Task Convert(string sourcePath, string destinationPath)
            {
                File.Copy(sourcePath, destinationPath, true);
                return Task.CompletedTask;
            }
        }
    }
}
