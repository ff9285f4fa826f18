// Stand-in for Xamarin.Essentials: Launcher, which hands a URI to another app of the phone. Here
// an app "is installed" for a URI scheme when the host lists the scheme in OpenableSchemes, and
// every URI the app asks to open is kept in Opened.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>
        /// Host input: the URI schemes that some app of the phone opens (a browser by default).
        /// </summary>
        public static List<string> OpenableSchemes { get; } = new List<string> { "http", "https" };

        /// <summary>
        /// Record: every URI the app opened, in order, as the app wrote it.
        /// </summary>
        public static List<string> Opened { get; } = new List<string>();

        public static Task<bool> CanOpenAsync(string uri)
        {
            string scheme = SchemeOf(uri);
            bool canOpen;
            lock (OpenableSchemes)
            {
                canOpen = OpenableSchemes.Any(x => string.Equals(x, scheme, StringComparison.OrdinalIgnoreCase));
            }
            return Task.FromResult(canOpen);
        }

        public static Task OpenAsync(string uri)
        {
            SchemeOf(uri);
            lock (Opened)
            {
                Opened.Add(uri);
            }
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            return OpenAsync(uri.OriginalString);
        }

        private static string SchemeOf(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                throw new ArgumentNullException(nameof(uri));
            }

            int colon = uri.IndexOf(':');
            if (colon <= 0)
            {
                throw new UriFormatException($"'{uri}' has no scheme.");
            }
            return uri.Substring(0, colon);
        }
    }
}
