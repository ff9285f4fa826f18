// Stand-in for Xamarin.Essentials: FileSystem, the app's private data folder. On a phone the
// platform gives it; here the host or a test points it at a folder of its own.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        private static string appDataDirectory;

        /// <summary>
        /// The app's data folder. Settable by the host; by default a folder "EltaNia" under the
        /// user's local application data. The folder is created when it is missing, as on a phone,
        /// where it always exists.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                string folder = appDataDirectory ?? DefaultAppDataDirectory();
                Directory.CreateDirectory(folder);
                return folder;
            }
            set
            {
                appDataDirectory = value;
            }
        }

        private static string DefaultAppDataDirectory()
        {
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(root))
            {
                root = Path.GetTempPath();
            }
            return Path.Combine(root, "EltaNia");
        }
    }
}
