/*
 * Popup page that asks the user for an app code and sends it to the server as an association
 * request. The constructor fills in the images, texts and keyboard, and on tablets fixes the frame
 * width. Each edit is forced to upper case. Saving locks the input and shows the indicator while
 * the request runs, reports the outcome with a toast, and closes the popup only on success. The
 * close handler dismisses the popup without sending anything.
 */
using FFImageLoading.Forms;
using EltaNia.Helpers;
using EltaNia.Services;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using CalbeVo;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAppPopup : PopupPage
    {
        public AddAppPopup()
        {
            InitializeComponent();

            imageClose.Source = ImageSource.FromResource("EltaNia.Images.minimize.png");
            imageCode.Source = ImageSource.FromResource("EltaNia.Images.code.png");

            labelTitle.Text = "Associazione App";
            entryCode.Placeholder = "Codice";
            buttonSave.Text = "Associa";

            entryCode.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);

            // Only tablets get a fixed 500-unit frame width; other idioms keep the width set in
            // the layout.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                frameParent.WidthRequest = 500;
            }
        }

        /// <summary>
        /// The finally block runs on every exit, including the early returns, so the entry, the
        /// button and the indicator are always restored. This also holds if the request throws, in
        /// which case the error is logged and the user gets no toast.
        /// </summary>
        private async void OnSaveClicked(object sender, EventArgs e)
        {
            try
            {
                entryCode.IsEnabled = false;
                buttonSave.IsEnabled = false;
                indicator.IsVisible = true;
                indicator.IsRunning = true;

                // A blank or whitespace-only code stops here with a toast, and nothing is sent.
                if (String.IsNullOrWhiteSpace(entryCode.Text))
                {
                    DependencyService.Get<IGetToast>().GetToast("Inserire un codice", string.Empty, false);
                    return;
                }

                AssociateUsersAppRequest request = new AssociateUsersAppRequest { AppCode = entryCode.Text.Trim() };
                string result = await ServiceClient.SendData("AuthWS/AssociateUsersApp", request, Navigation, false);
                // A null or empty result skips parsing and falls through to the generic error
                // toast below.
                if (!String.IsNullOrEmpty(result))
                {
                    WSResponse response = JsonConvert.DeserializeObject<WSResponse>(result);
                    if (response.IsValid)
                    {
                        DependencyService.Get<IGetToast>().GetToast("Quando l'admin approverà la tua richiesta, l'app comparirà nell'elenco", string.Empty, false);

                        // The popup closes only after a valid response. On a refusal it stays open
                        // so the user can correct the code.
                        await Session.DelayForIOS();
                        await Navigation.PopPopupAsync(true);
                        return;
                    }
                    else
                    {
                        // On a refusal, the message shown comes from the server's refusal info.
                        DependencyService.Get<IGetToast>().GetToast(response.RequestRefusedInfo.Message, string.Empty, false);
                        return;
                    }
                }
                DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare", string.Empty, false);
                return;
            }
            catch (Exception ex)
            {
                //Log
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(AddAppPopup), "OnSaveClicked", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                entryCode.IsEnabled = true;
                buttonSave.IsEnabled = true;
                indicator.IsVisible = false;
                indicator.IsRunning = false;
            }
        }

        private void OnCodeTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // If Text is null, ToUpper throws. The exception is caught and logged instead of
                // crashing the page.
                entryCode.Text = entryCode.Text.ToUpper();
                
            }
            catch (Exception ex)
            {
                //Log
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, nameof(AddAppPopup), "OnCodeTextChanged", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        private async void OnClosePopup(object sender, System.EventArgs e)
        {
            // The popup is closed with animation.
            await Navigation.PopPopupAsync(true);
        }
    }
}
