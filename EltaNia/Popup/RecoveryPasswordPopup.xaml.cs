/*
 * Lets the user request a password recovery email from a popup, posting the trimmed address to
 * "AuthWS/RecoveryPassword" through ServiceClient. The constructor sets the texts and widens the
 * frame on tablets. OnRecoveryClicked locks the button and runs the indicator for the whole
 * request, reports the outcome by toast, and on a valid response swaps the input panel for the
 * success panel. The finally block undoes the lock on every exit, early returns included.
 */
using System;
using CalbeVo;
using EltaNia.Helpers;
using EltaNia.Services;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecoveryPasswordPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
		public RecoveryPasswordPopup()
		{ 
			InitializeComponent();

            imageClose.Source = ImageSource.FromResource("EltaNia.Images.minimize.png");
            labelTitle.Text = "Recupera password";
            labelText.Text = "Ti verrà inviata una email contenente le istruzioni da seguire per recuperare la password.";
            entryEmail.Placeholder = "Email";
            buttonRecovery.Text = "Invia email";
            labelSuccess.Text = "Controlla la tua casella di posta e segui le istruzioni per recuperare la password";

            // Only tablets get a fixed 500 width; on other idioms the XAML layout decides.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                frameParent.WidthRequest = 500;
            }
        }

        async void OnClosePopup(System.Object sender, System.EventArgs e)
        {
            // Closes this popup through the Rg.Plugins.Popup navigation extension.
            await Navigation.PopPopupAsync();
        }

        private async void OnRecoveryClicked(object sender, EventArgs e)
        {
            try
            {
                buttonRecovery.IsEnabled = false;
                indicator.IsVisible = true;

                indicator.IsRunning = true;

                // A blank or whitespace-only email sends nothing and shows no message; the return
                // still runs finally, so the button comes back.
                if (String.IsNullOrWhiteSpace(entryEmail.Text))
                {
                    return;
                }

                RecoveryPasswordRequest request = new RecoveryPasswordRequest();
                request.Email = (entryEmail.Text ?? string.Empty).Trim();

                //Invio la richeista di recupero password
                var result = await ServiceClient.SendData("AuthWS/RecoveryPassword", request, Navigation, true);
                
                // A null or empty result counts as a failed call and gets the generic retry toast
                // below.
                if (!string.IsNullOrEmpty(result))
                {
                    //Devo smistare diversamente a seconda del ritorno
                    WSResponse response = JsonConvert.DeserializeObject<WSResponse>(result);


                    if (response.IsValid)
                    {
                        //Comunico all'utente che la richiesta è andata bene
                        DependencyService.Get<IGetToast>().GetToast("Richiesta inviata", "", false);

                        //mostro la seconda pagina
                        stackContent.IsVisible = false;
                        stackSuccess.IsVisible = true;
                    }
                    else
                    {
                        // The service's refusal message is shown and the input panel stays
                        // visible, so the user can correct the address and retry.
                        DependencyService.Get<IGetToast>().GetToast(response.RequestRefusedInfo.Message, "", false);
                        return;
                    }
                }
                else
                {
                    DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare", "", false);
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception, a JSON parse error included, is only logged, with an empty
                // username source when nobody is logged in; the user sees no toast.
                EltaNia.Services.Logger.INSTANCE.SendLog(new Log(DateTime.Now, "RecoveryPasswordPopup", "OnRecoveryClicked", string.Empty, ex.ToString(), string.Empty, (EltaNia.Services.Session.User ?? new UserClient()).Username, EltaNia.Services.Session.DeviceInfo, string.Empty));

            }
            finally
            {
                buttonRecovery.IsEnabled = true;
                indicator.IsVisible = false;

                indicator.IsRunning = false;
            }
        }
    }
}
