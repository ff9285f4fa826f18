/*
 * Shows a session-expired popup that lets the user re-authenticate with only a password or leave
 * to the login page. Confirm reads the stored username from secure storage, passes it with the
 * typed password to LoginPage.Login, and closes the popup only on success. Exit replaces the app's
 * main page with a new LoginPage and clears every popup. Exceptions in either handler are caught
 * and sent to the logger instead of propagating from the async void handlers.
 */
using EltaNia.Helpers;
using EltaNia.Pages;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpiredTokenPopup : PopupPage
    {

        public ExpiredTokenPopup()
        {
            InitializeComponent();

            // These controls exist only after InitializeComponent, so the texts are set after it.
            labelTitle.Text = "Attenzione!";
            labelText.Text = "Sessione scaduta. Inserire la password altrimenti verrai reindirizzato alla Login";
            buttonConfirm.Text = "Login";
            buttonDelete.Text = "Esci";
            
        }

        async private void OnConfirmClicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(entryPassword.Text))
                {
                    DependencyService.Get<IGetToast>().GetToast("Inserire la password", "", false);
                    return;
                }

                // Disabling the buttons blocks a second confirm while login is awaited; finally
                // re-enables them on every path, including exceptions.
                stackButton.IsEnabled = false;
                Indicator.IsVisible = true;
                Indicator.IsRunning = true;

                string password = entryPassword.Text;

                
                // If Login returns false the popup stays open so the user can retry.
                if (await  LoginPage.Login(await Xamarin.Essentials.SecureStorage.GetAsync(NotificationHelper.USERNAME), password, true, false, true, Navigation))
                    await Navigation.PopPopupAsync();

            } catch(Exception ex)
            {
                // A null session user is swapped for an empty UserClient so reading Username
                // cannot throw inside the catch.
                Services.Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "ExpiredTokenPopup", "OnConfirmClicked", string.Empty, ex.ToString(), string.Empty, (Services.Session.User ?? new CalbeVo.UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
            }
            finally
            {
                Indicator.IsRunning = false;
                Indicator.IsVisible = false;
                stackButton.IsEnabled = true;
            }
        }


        async private void OnDeleteClicked(object sender, EventArgs e)
        {
            try
            {
                // The main page is replaced first, then every popup above it is removed.
                Application.Current.MainPage = new LoginPage();
                await Navigation.PopAllPopupAsync();
            } catch(Exception ex)
            {
                Services.Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "ExpiredTokenPopup", "OnDeleteClicked", string.Empty, ex.ToString(), string.Empty, (Services.Session.User ?? new CalbeVo.UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
            }
         

        }
    }
}
