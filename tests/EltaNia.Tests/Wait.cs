using Host;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EltaNia.Tests
{
    /// <summary>
    /// The app works asynchronously, as on a phone; a test waits for what the user would see.
    /// </summary>
    public static class Wait
    {
        public static async Task<bool> For(Func<bool> condition, int seconds = 20)
        {
            // What was seen last is the answer: the page may be changing again meanwhile.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            bool met;
            while (!(met = Seen(condition)) && DateTime.Now < end)
            {
                await Task.Delay(50);
            }
            return met;
        }

        /// <summary>
        /// The app rebuilds its lists on its own threads; a list caught halfway is not seen yet.
        /// </summary>
        private static bool Seen(Func<bool> condition)
        {
            try
            {
                return condition();
            }
            catch (Exception e) when (e is InvalidOperationException || e is ArgumentOutOfRangeException)
            {
                return false;
            }
        }

        public static async Task<T> ForPage<T>() where T : Page
        {
            await For(() => PhoneHost.ShowingPage is T);
            return PhoneHost.ShowingPage as T;
        }

        public static async Task<T> ForPopup<T>() where T : PopupPage
        {
            await For(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is T);
            return PopupNavigation.Instance.PopupStack.LastOrDefault() as T;
        }

        public static Task<bool> ForToast(string message)
        {
            return For(() => PhoneHost.Toasts.Contains(message));
        }
    }
}
