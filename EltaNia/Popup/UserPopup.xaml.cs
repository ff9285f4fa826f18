/*
 * Shows the signed-in user's profile and settings in a popup and saves profile changes back to the
 * server. The constructor fills every label, entry and picker from Session.User and
 * Session.ApplicationParameters, then starts the calendar list loading without waiting for it.
 * Tapping a section icon fades the icon grid out and fades that section in. The isPrivate field is
 * set by the constructor and by the visibility frames, and is read by OnSaveInfoClicked. A valid
 * save response copies the sent values into Session.User; handler exceptions are logged through
 * Logger.INSTANCE instead of rethrown.
 */
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Services;
using Newtonsoft.Json;
using Plugin.Calendars.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPopup : PopupPage
    {
        /// <summary>
        /// Mirrors which visibility frame has the black border; only OnSaveInfoClicked reads it, so
        /// tapping a frame changes nothing stored until the profile is saved.
        /// </summary>
        bool isPrivate;

        public UserPopup()
        {
            InitializeComponent();

            //Caricamento immagini
            imageClose.Source = ImageSource.FromResource("EltaNia.Images.minimize_white.png");
            imageLogout.Source = ImageSource.FromResource("EltaNia.Images.logout.png");

            // Testi
            labelUsername.Text = Session.User.Username;
            labelCompany.Text = Session.User.CompanyName;
            labelDev.Text = "Dev";

            // The version label is built from the app's version numbers and shows "v 1.8".
            labelVersion.Text = string.Format("v {0}.{1}", Session.MAJOR_VERSION, Session.MINOR_VERSION);
            labelInfo.Text = "Profilo";
            imageInfo.Source = ImageSource.FromResource("EltaNia.Images.info.png");
            buttonSaveInfo.Text = "Salva";
            entryName.Placeholder = "Nome";
            entryLastName.Placeholder = "Cognome";
            entryEmail.Placeholder = "Email";
            entryPhone.Placeholder = "Telefono";
            // When the NewsletterGDPR parameter exists but its ValueDict is null, the ?? gives the
            // same default text as the else branch, so both paths end with a non-null label.
            if (Session.ApplicationParameters.Any(x => x.KeyDict.Equals("NewsletterGDPR")))
                labelGDPR2.Text = Session.ApplicationParameters.Where(x => x.KeyDict.Equals("NewsletterGDPR")).FirstOrDefault()?.ValueDict ?? "Desidero ricevere la newsletter mensile Lumora";
            else
                labelGDPR2.Text = "Desidero ricevere la newsletter mensile Lumora";
            labelInfoError.Text = "Si è verificato un errore.";
            buttonInfoError.Text = "Riprova";

            entryName.Text = Session.User.Name;
            entryLastName.Text = Session.User.Surname;
            entryEmail.Text = Session.User.Email;
            entryPhone.Text = Session.User.PhoneNumber;
            switchGDPR2.IsToggled = Session.User.NewsletterPrivacy;
            labelPublicInfo.Text = "Visibilità utente";
            labelPublic.Text = "Pubblico";
            labelPrivate.Text = "Privato";
            // Any visibility other than PRIVATE is shown as public; the selected option is the
            // frame with the black border, the other is transparent.
            if (Session.User.Visibility == UserVisibility.PRIVATE)
            {
                framePrivate.BorderColor = Color.Black;
                framePublic.BorderColor = Color.Transparent;
                isPrivate = true;
            }
            else
            {
                framePrivate.BorderColor = Color.Transparent;
                framePublic.BorderColor = Color.Black;
                isPrivate = false;
            }

            //Password
            labelChangePassword.Text = "Password";
            imageLock.Source = ImageSource.FromResource("EltaNia.Images.lock.png");

            //Trasmissione
            labelTransmission.Text = "Sincronizzazione";
            imageTransmission.Source = ImageSource.FromResource("EltaNia.Images.online_blk.png");
            buttonChangeTransmission.Text = "Cambia";
            pickerTransmission.Title = "Transmissione dati";
            labelInfoTransmissionTitle.Text = "Modalità di sincronizzazione";
            List<PickerBinding> listTransmission = ObjectCreater.GetListBinding(new Dictionary<object, string>
            {
                { (int)UserDataTransmissionType.ALWAYS, "Sempre" },
                { (int)UserDataTransmissionType.ONLY_WIFI, "Solo con Wi-Fi" },
                { (int)UserDataTransmissionType.MANUAL, "Manuale" }
            });
            pickerTransmission.ItemsSource = listTransmission;
            pickerTransmission.ItemDisplayBinding = new Binding(nameof(PickerBinding.Value));
            // The stored transmission type is used as a list position, not matched against the
            // PickerBinding keys, so it picks the right entry only when the item at that index has
            // that value.
            pickerTransmission.SelectedIndex = Session.User.DataTransmissionType;

            // Calendario
            imageCalendar.Source = ImageSource.FromResource("EltaNia.Images.calendar.png");
            labelCalendar.Text = "Calendario";
            labelInfoCalendar.Text = "Seleziona il tuo calendario predefinito";
            pickerCalendar.Title = "Calendario";
            buttonSaveCalendar.Text = "Salva";
            imageCancelCalendar.Source = ImageSource.FromResource("EltaNia.Images.cancel_component.png");
            // SetListCalendars is async void and not awaited, so the constructor returns before
            // the calendar picker has items or a selection.
            SetListCalendars();

            OldPass.Placeholder = "Vecchia password";
            NewPass.Placeholder = "Nuova password";
            ConfirmNewPass.Placeholder = "Conferma nuova password";
            buttonChangePassword.Text = "Cambia password";

            // A null Session.User is replaced by a new UserClient only for this check; the
            // developer label shows only for an exact, case-sensitive "DEVELOPER" or "ADMIN
            // DEVELOPER".
            if ((Session.User ?? new UserClient()).UserType != null && ((Session.User ?? new UserClient()).UserType.Equals("DEVELOPER") 
                || (Session.User ?? new UserClient()).UserType.Equals("ADMIN DEVELOPER")))
            {
                labelDev.IsVisible = true;
            }
            else
            {
                labelDev.IsVisible = false;
            }

            // Platform specific code
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // On tablets the popup gets a fixed width of 500; on other idioms the XAML sizing
                // stays as it is.
                frameParent.WidthRequest = 500;
            }
        }

        async void OnClosePopup(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync(true);
        }

        /// <summary>
        /// Exceptions are caught and logged here because an async void method gives its caller no
        /// task to observe a failure on.
        /// </summary>
        async void SetListCalendars()
        {
            try
            {
                List<Calendar> listCalendars = await Session.GetListCalendar();
                List<PickerBinding> listPicker = new List<PickerBinding>();
                foreach (Calendar c in listCalendars)
                {
                    // Each picker entry pairs the calendar's ExternalID as key with its Name as
                    // display text, matching the Value binding set below.
                    listPicker.Add(new PickerBinding(c.ExternalID, c.Name));
                }
                pickerCalendar.ItemsSource = listPicker;
                pickerCalendar.ItemDisplayBinding = new Binding(nameof(PickerBinding.Value));
                // The saved default calendar is kept in SecureStorage as a JSON PickerBinding; it
                // is matched by Key only, so a calendar whose name changed is still selected,
                // while one no longer in the list leaves the picker unselected.
                if (!string.IsNullOrEmpty(await SecureStorage.GetAsync(NotificationHelper.CALENDAR)))
                {
                    string s = await SecureStorage.GetAsync(NotificationHelper.CALENDAR);
                    PickerBinding cal = JsonConvert.DeserializeObject<PickerBinding>(s);
                    if (listPicker.Any(x => x.Key.Equals(cal.Key)))
                        pickerCalendar.SelectedItem = listPicker.Where(x => x.Key.Equals(cal.Key)).FirstOrDefault() ?? new PickerBinding();
                }
            }
            catch (Exception ex)
            {
                // When no user is in session, the log carries the username of a fresh UserClient
                // instead of failing on null.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "SetListCalendars", string.Empty,
                    ex.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        async void OnLogoutClicked(object sender, EventArgs e)
        {
            try
            {
                // This handler only pushes the confirmation popup, passing it the "LogOut" key; it
                // does not log the user out itself.
                await Navigation.PushPopupAsync(new ConfirmPopup("LogOut", "Attenzione!", "Sei sicuro di voler effettuare il logout?", "Sì", "No"), true);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnLogoutClicked", string.Empty,
                    ex.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        async void OnInfoTapped(object sender, EventArgs e)
        {
            try
            {
                // The grid is faded over 500 ms and then hidden so it stops taking space and taps;
                // the section's opacity is set to 0 before it becomes visible so it does not flash
                // at full opacity before fading in.
                await gridIcons.FadeTo(0, 500);
                gridIcons.IsVisible = false;
                stackInfo.Opacity = 0;
                stackInfo.IsVisible = true;
                // The loader is started before the info load is triggered; OnInfoErrorClicked is
                // called directly with null sender and args and is not awaited, so it must not
                // rely on either argument.
                indicatorInfoLoader.IsRunning = true;
                await stackInfo.FadeTo(1, 500);
                OnInfoErrorClicked(null, null);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnInfoTapped", string.Empty,
                    ex.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        async void OnLockChangePasswordTapped(object sender, EventArgs e)
        {
            try
            {
                // Same fade-out, fade-in sequence as the profile section, without a loader or data
                // request.
                await gridIcons.FadeTo(0, 500);
                gridIcons.IsVisible = false;
                stackChangePassword.Opacity = 0;
                stackChangePassword.IsVisible = true;
                await stackChangePassword.FadeTo(1, 500);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnLockChangePasswordTapped", string.Empty,
                    ex.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        async void OnTransmissionTapped(object sender, EventArgs e)
        {
            try
            {
                // Same fade sequence; the transmission picker was already filled in the
                // constructor.
                await gridIcons.FadeTo(0, 500);
                gridIcons.IsVisible = false;
                stackTransmission.Opacity = 0;
                stackTransmission.IsVisible = true;
                await stackTransmission.FadeTo(1, 500);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnTransmissionTapped", string.Empty,
                    ex.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        async void OnCalendarTapped(object sender, EventArgs e)
        {
            try
            {
                // Same fade sequence; the calendar picker may still be empty if SetListCalendars
                // has not finished.
                await gridIcons.FadeTo(0, 500);
                gridIcons.IsVisible = false;
                stackCalendar.Opacity = 0;
                stackCalendar.IsVisible = true;
                await stackCalendar.FadeTo(1, 500);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnCalendarTapped", string.Empty,
                    ex.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        void OnPublicPrivateTapped(object sender, EventArgs e)
        {
            try
            {
                // A sender that is not a Frame gives null and the exception is logged; a StyleId
                // other than "public" or "private" leaves the borders and isPrivate unchanged.
                switch ((sender as Frame).StyleId)
                {
                    case "public":
                        framePrivate.BorderColor = Color.Transparent;
                        framePublic.BorderColor = Color.Black;
                        isPrivate = false;
                        break;
                    case "private":
                        framePublic.BorderColor = Color.Transparent;
                        framePrivate.BorderColor = Color.Black;
                        isPrivate = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnPublicPrivateTapped", string.Empty,
                    ex.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        async void OnSaveInfoClicked(object sender, EventArgs e)
        {
            try
            {
                // Address fields and ExternalCode are passed through from Session.User unchanged,
                // and the email entry is not sent. The eighth argument is true only when the
                // switch differs from the stored value: stored false and toggled on gives true,
                // while leaving it as it was gives false.
                UpdateUserInfoRequest request = new UpdateUserInfoRequest(entryName.Text, entryLastName.Text, entryPhone.Text,
                    Session.User.AddressHQ, Session.User.AddressRegisteredOffice, Session.User.AddressShipment, isPrivate ? UserVisibility.PRIVATE : UserVisibility.PUBLIC,
                    Session.User.NewsletterPrivacy != switchGDPR2.IsToggled, switchGDPR2.IsToggled, Session.User.ExternalCode);
                // A null or empty response is treated as a failure and only shows the generic
                // retry toast.
                string response = await ServiceClient.SendData("AuthWS/UpdateUserInfo", request, Navigation);
                if (!string.IsNullOrEmpty(response))
                {
                    WSResponse responseObj = JsonConvert.DeserializeObject<WSResponse>(response);
                    // On success Session.User is updated from the request, not from the response,
                    // so the session holds exactly what was sent; email and addresses are left as
                    // they were before returning to the icon view.
                    if (responseObj.IsValid)
                    {
                        Session.User.Name = request.Name;
                        Session.User.Surname = request.Surname;
                        Session.User.PhoneNumber = request.PhoneNumber;
                        Session.User.Visibility = request.Visibility;
                        Session.User.NewsletterPrivacy = request.NewsLetterValue;
                        OnBackToIconTapped(sender, e);
                    }
                    else
                    {
                        // A refused request shows the server's message and leaves the profile
                        // section open with the user's edits.
                        DependencyService.Get<IGetToast>().GetToast(responseObj.RequestRefusedInfo.Message);
                    }
                }
                else
                {
                    DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare");
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnSaveInfoClicked", string.Empty,
                    ex.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }
    }
}
