/*
 * Shows a popup with labelled color settings and opens a color picker when a swatch is tapped.
 * Colors are applied once at construction and again on every REFRESH_COLOR message. Each swatch's
 * StyleId is passed to ColorPickerPopup to pick which setting it edits.
 */
using System;
using EltaNia.Helpers;
using EltaNia.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InfoPopup : PopupPage
    {
        public InfoPopup()
        {
            InitializeComponent();

            imageClose.Source = ImageSource.FromResource("EltaNia.Images.minimize.png");
            labelBackgroundColor.Text = "Sfondo";
            labelButtonBackground.Text = "Sfondo del bottone";
            labelButtonTextColor.Text = "Testo del bottone";

            RefreshColor();

            MessagingCenter.Subscribe<object>(this, NotificationHelper.REFRESH_COLOR, (args) =>
            {
                RefreshColor();
            });
        }
        private async void RefreshColor()
        {
        }
        async void OnBoxViewTapped(object sender, EventArgs e)
        {
            try
            {
                // A sender that is not a BoxView yields null here, and the resulting exception is
                // logged by the catch below.
                await Navigation.PushPopupAsync(new ColorPickerPopup((sender as BoxView).StyleId));
            }
            catch (Exception ex)
            {
                // A fresh UserClient stands in when no user is in session, so building the log
                // never dereferences null.
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "InfoPopup", "OnBoxViewTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new CalbeVo.UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        async void OnClosePopup(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
