// Stand-in for the Rg.Plugins.Popup package: the page class that every popup of the app derives from.
// A popup is an ordinary content page; PopupNavigation shows it on top of the app's pages.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// Whether a tap outside the popup closes it. No background is drawn here, so the value is
        /// only kept.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;
    }
}
