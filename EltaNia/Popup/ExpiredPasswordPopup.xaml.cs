/*
 * Lets a user whose password has expired set a new one from a popup, given the username when the
 * popup is created. The constructor sets the image, title, placeholder and button texts in code.
 * The save handler checks the three fields, sends the old and new password with the username to
 * the service, and reads the reply. It shows a toast and closes the popup only when the reply is
 * valid. While the request runs, the page is disabled and a busy indicator shown; the finally
 * block restores both on every exit path.
 */
using EltaNia.Services;
using Rg.Plugins.Popup.Extensions;
using CalbeVo;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpiredPasswordPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Set once by the constructor and sent with the request; it defaults to an empty string
        /// when no username is passed.
        /// </summary>
        string username;
        public ExpiredPasswordPopup(string username = "")
        {
            InitializeComponent();
            
            imageClose.Source = ImageSource.FromResource("EltaNia.Images.minimize.png");
            labelTitle.Text = "Modifica password";
            OldPass.Placeholder = "Vecchia password";
            NewPass.Placeholder = "Nuova password";
            ConfirmNewPass.Placeholder = "Conferma nuova password";
            buttonSave.Text = "Cambia password";
            this.username = username;

            // Only tablets get a fixed 500-unit frame width; other idioms keep the width from the
            // XAML.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                frameParent.WidthRequest = 500;
            }
        }
        private async void OnSaveClicked(object sender, EventArgs e)
        {
            try
            {
                // Disabling the page blocks repeated taps while the request is pending.
                this.IsEnabled = false;
                indicator.IsVisible = true;
                indicator.IsRunning = true;
                // Whitespace-only input counts as empty; these early returns still pass through
                // finally, which re-enables the page.
                if (string.IsNullOrWhiteSpace(OldPass.Text) || string.IsNullOrWhiteSpace(NewPass.Text) || string.IsNullOrWhiteSpace(ConfirmNewPass.Text))
                {
                    DependencyService.Get<Helpers.IGetToast>().GetToast("Compilare tutti i campi", "", false);
                    return;
                }
                else if (!NewPass.Text.Equals(ConfirmNewPass.Text))
                {
                    DependencyService.Get<Helpers.IGetToast>().GetToast("Le password non coincidono", "", false);
                    return;
                }
                CalbeVo.ModifyExpiredPasswordRequest request = new CalbeVo.ModifyExpiredPasswordRequest();
                request.OldPassword = OldPass.Text;
                request.NewPassword = NewPass.Text;
                request.Username = username;
                // A null or empty reply is treated as failure and gets the generic error toast
                // below.
                var data = await ServiceClient.SendData("AuthWS/ModifyExpiredPassword", request, this.Navigation, true);
                if (!string.IsNullOrEmpty(data))
                {
                    CalbeVo.WSResponse response = Newtonsoft.Json.JsonConvert.DeserializeObject<CalbeVo.WSResponse>(data);
                    if (response.IsValid)
                    {
                        DependencyService.Get<Helpers.IGetToast>().GetToast("Password modificata con successo", "", false);
                        await Session.DelayForIOS();
                        await Navigation.PopPopupAsync();
                    }
                    else
                    {
                        // A refused request shows the server's own message and keeps the popup
                        // open so the user can retry.
                        DependencyService.Get<Helpers.IGetToast>().GetToast(response.RequestRefusedInfo.Message, "", false);
                    }
                }
                else
                {
                    DependencyService.Get<Helpers.IGetToast>().GetToast("Si è verificato un errore. Riprovare", "", false);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged, not shown; the username falls back to an empty UserClient
                // when no user is in session.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ExpiredPasswordPopup", "OnSaveClicked", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                indicator.IsVisible = false;
                indicator.IsRunning = false;
                this.IsEnabled = true;
            }
        }
        private async void OnClosePopup(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
