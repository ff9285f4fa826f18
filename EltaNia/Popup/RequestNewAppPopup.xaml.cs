/*
 * Shows a popup form where the signed-in user sends a support request with a subject, a message,
 * an optional email and an optional phone. The constructor fills in fixed Italian labels and
 * placeholders, using the session user's email as the email hint. OnSaveClicked checks the two
 * required fields, builds a SendMailToSupportRequest, posts it to SharedWS/SendMailToSupport and
 * reports the outcome with a toast. It closes the popup only when the server marks the response
 * valid. Any exception goes to the logger, and the button and activity indicator are restored
 * afterwards in every case.
 */
using CalbeVo;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using EltaNia.Helpers;
using EltaNia.Services;
using Newtonsoft.Json;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestNewAppPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public RequestNewAppPopup()
        {
            InitializeComponent();

            imageClose.Source = ImageSource.FromResource("EltaNia.Images.minimize.png");

            labelTitle.Text = "Richiesta App";
            buttonSave.Text = "Invia";

            labelObject.Text = "Oggetto (*)";
            entryObject.Placeholder = "Oggetto";
            labelMessage.Text = "Testo (*)";
            editorMessage.Placeholder = "Testo";
            labelEmail.Text = "Email";
            // The hint matches the fallback in OnSaveClicked: if this field is left blank or
            // whitespace, this same session email is the one sent.
            entryEmail.Placeholder = Services.Session.User.Email;
            labelPhone.Text = "Telefono";
            entryPhone.Placeholder = "Telefono";
            labelHelp.Text = "I campi contrassegnati con (*) sono obbligatori";
        }

        private async void OnSaveClicked(object sender, EventArgs e)
        {
            try
            {
                // Disabling the button first stops a second tap from sending a duplicate request
                // while the call is being awaited.
                buttonSave.IsEnabled = false;
                indicator.IsVisible = true;
                indicator.IsRunning = true;

                if (string.IsNullOrWhiteSpace(entryObject.Text) || string.IsNullOrWhiteSpace(editorMessage.Text))
                {
                    DependencyService.Get<IGetToast>().GetToast("Compilare tutti i campi contrassegnati con (*)", "", false);
                    // Returning here still runs the finally block, so the button and indicator are
                    // reset even when validation fails.
                    return;
                }

                SendMailToSupportRequest request = new SendMailToSupportRequest
                {
                    Object = (entryObject.Text ?? string.Empty).Trim(),
                    Body = (editorMessage.Text ?? string.Empty).Trim(),
                    Email = !string.IsNullOrWhiteSpace(entryEmail.Text) ? entryEmail.Text : Session.User.Email,
                    Telephone = (entryPhone.Text ?? string.Empty).Trim(),
                    IsFromApp = true,
                    UserGuid = Session.User.Guid
                };

                string res = await ServiceClient.SendData("SharedWS/SendMailToSupport", request, Navigation, false);

                // A null or empty reply is treated as a failed call and gets the generic retry
                // toast instead of being parsed.
                if (!string.IsNullOrEmpty(res))
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(res);

                    if (response.IsValid)
                    {
                        DependencyService.Get<IGetToast>().GetToast("Richiesta inviata con successo", "", false);
                        await Session.DelayForIOS();
                        await Navigation.PopPopupAsync();
                    }
                    else
                    {
                        DependencyService.Get<IGetToast>().GetToast(response.RequestRefusedInfo.Message, "", false);
                    }
                }
                else
                {
                    DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare", "", false);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged and no toast is shown, so the form stays open with its
                // input and the user can try again.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now,
                    "AddAppPopup",
                    "OnSaveClicked",
                    string.Empty,
                    ex.ToString(),
                    string.Empty,
                    (Session.User ?? new UserClient()).Username,
                    Session.DeviceInfo,
                    string.Empty));
            }
            finally
            {
                buttonSave.IsEnabled = true;
                indicator.IsVisible = false;
                indicator.IsRunning = false;
            }
        }

        private async void OnClosePopup(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
