using Host;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EltaNia.Tests
{
    /// <summary>
    /// The app works asynchronously, as on a phone; a test waits for what the user would see.
    /// </summary>
    public static class Wait
    {
        public static async Task<T> ForPage<T>(int seconds = 20) where T : Page
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!(PhoneHost.ShowingPage is T) && DateTime.Now < end)
            {
                await Task.Delay(50);
            }
            return PhoneHost.ShowingPage as T;
        }
    }
}
