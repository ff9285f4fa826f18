/*
 * Event handlers for a popup that shows one panel at a time (user info, password change,
 * data-transmission setting, calendar choice) in place of an icon grid. Each action handler checks
 * its input, then either calls a web service through ServiceClient and reads the reply as a
 * WSResponse, or writes to SecureStorage. On success it returns to the icon grid through
 * OnBackToIconTapped, which picks the panel to hide from the sender's StyleId. Refusals and empty
 * replies show a toast. Exceptions are caught and logged. Services.Session.User is shared state:
 * GetUserInfo replaces it, and the transmission handler updates one of its fields.
 */
using CalbeVo;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup
{
    public partial class UserPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Events

        /// <summary>
        /// Validates the three password fields, sends the change request and, once the server
        /// accepts it, returns to the icon grid using the same sender. The panel hidden therefore
        /// depends on the clicked control's StyleId.
        /// </summary>
        private async void OnChangePasswordClicked(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(OldPass.Text) || string.IsNullOrWhiteSpace(NewPass.Text) || string.IsNullOrWhiteSpace(ConfirmNewPass.Text))
                {
                    DependencyService.Get<Helpers.IGetToast>().GetToast("Compilare tutti i campi", "", false);
                    return;
                }

                // string.Equals here is ordinal and case-sensitive, so "Abc" and "abc" count as
                // different and the request is not sent.
                if (!NewPass.Text.Equals(ConfirmNewPass.Text))
                {
                    DependencyService.Get<Helpers.IGetToast>().GetToast("Le password non coincidono", "", false);
                    return;
                }
                var request = new ModifyPasswordRequest() { OldPassword = OldPass.Text, NewPassword = NewPass.Text };

                // A null or empty reply skips the whole block and falls through to the generic
                // error toast below.
                var responseString = await Services.ServiceClient.SendData("AuthWS/ModifyPassword", request, Navigation, false);

                if (!string.IsNullOrEmpty(responseString))
                {
                    var responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<WSResponse>(responseString);
                    if (responseObj.IsValid)
                    {
                        OnBackToIconTapped(sender, e);
                        return;
                    }
                    else
                    {
                        // When the server refuses, the toast shows the server's own message.
                        DependencyService.Get<Helpers.IGetToast>().GetToast(responseObj.RequestRefusedInfo.Message, "", false);
                        return;
                    }
                }
                DependencyService.Get<Helpers.IGetToast>().GetToast("Si è verificato un errore. Riprovare", "", false);
            }
            catch (Exception ex)
            {
                // The log call is not awaited; its task is discarded. With no session user, a
                // blank UserClient supplies the username so the log entry can still be built.
                _ = Services.Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnChangePasswordClicked", string.Empty, ex.ToString(), string.Empty, (Services.Session.User ?? new UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Updates the explanatory label to match the selected transmission option. The picker's
        /// key is turned into text and parsed back to an int.
        /// </summary>
        private void OnTransmissionIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (pickerTransmission.SelectedItem == null)
                    return;

                // If the key does not parse, key stays 0 and the label changes only if 0 equals
                // one of the three enum values. Any other value leaves the label as it was. A
                // selected item that is not a PickerBinding gives a null dereference, which is
                // caught and logged.
                int.TryParse((pickerTransmission.SelectedItem as Model.PickerBinding).Key.ToString(), out var key);

                switch (key)
                {
                    case (int)UserDataTransmissionType.ALWAYS:
                        labelInfoTransmission.Text = "I dati vengono inviati automaticamente";
                        break;
                    case (int)UserDataTransmissionType.ONLY_WIFI:
                        labelInfoTransmission.Text = "I dati vengono inviati solo in presenza di una connessione Wi-Fi";
                        break;
                    case (int)UserDataTransmissionType.MANUAL:
                        labelInfoTransmission.Text = "I dati vengono inviati solo quando lo decidi tu, tramite l'apposita icona";
                        break;
                }
            }
            catch (Exception ex)
            {
                _ = Services.Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnTransmissionIndexChanged", string.Empty, ex.ToString(), string.Empty, (Services.Session.User ?? new UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Sends the chosen transmission type to the server and mirrors it into the session user
        /// only after the server accepts it.
        /// </summary>
        private async void OnChangeTransmissionClicked(object sender, EventArgs e)
        {
            try
            {
                // The button is disabled before the null check. The finally block re-enables it on
                // every path, including the early return when nothing is selected.
                buttonChangeTransmission.IsEnabled = false;

                if (pickerTransmission.SelectedItem == null)
                    return;

                // A key that fails to parse leaves type at 0, and that value is still cast to the
                // enum and sent.
                int.TryParse((pickerTransmission.SelectedItem as Model.PickerBinding).Key.ToString(), out var type);

                var request = new UpdateUserDataTransmissionTypeRequest() { TransmissionType = (UserDataTransmissionType)type };

                var responseString = await Services.ServiceClient.SendData("AuthWS/UpdateUserDataTransmissionType", request, Navigation, false);

                if (!string.IsNullOrEmpty(responseString))
                {
                    var responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<WSResponse>(responseString);
                    if (responseObj.IsValid)
                    {
                        // The session keeps the raw int, so it stays equal to what the server just
                        // accepted.
                        Services.Session.User.DataTransmissionType = type;
                        OnBackToIconTapped(sender, e);
                        return;
                    }
                    else
                    {
                        DependencyService.Get<Helpers.IGetToast>().GetToast(responseObj.RequestRefusedInfo.Message, "", false);
                        return;
                    }
                }
                DependencyService.Get<Helpers.IGetToast>().GetToast("Si è verificato un errore. Riprovare", "", false);
                return;
            }
            catch (Exception ex)
            {
                _ = Services.Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnChangeTransmissionClicked", string.Empty, ex.ToString(), string.Empty, (Services.Session.User ?? new UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
                return;
            }
            finally
            {
                buttonChangeTransmission.IsEnabled = true;
            }
        }

        /// <summary>
        /// Saves the chosen calendar on the device only; no server call is made. Both the button
        /// and the whole stackParent are disabled until the finally block restores them, even when
        /// nothing is selected.
        /// </summary>
        private async void OnSaveCalendarClicked(object sender, EventArgs e)
        {
            try
            {
                buttonSaveCalendar.IsEnabled = false;
                stackParent.IsEnabled = false;

                if (pickerCalendar.SelectedItem == null)
                    return;

                var selectedItem = pickerCalendar.SelectedItem as Model.PickerBinding;

                // The whole selected PickerBinding is serialized to JSON and stored under the
                // CALENDAR key, not just its key.
                await SecureStorage.SetAsync(Helpers.NotificationHelper.CALENDAR, Newtonsoft.Json.JsonConvert.SerializeObject(selectedItem));
                OnBackToIconTapped(sender, e);
                return;
            }
            catch (Exception ex)
            {
                DependencyService.Get<Helpers.IGetToast>().GetToast("Si è verificato un errore", "", false);
                _ = Services.Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnSaveCalendarClicked", string.Empty, ex.ToString(), string.Empty, (Services.Session.User ?? new UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
                return;
            }
            finally
            {
                buttonSaveCalendar.IsEnabled = true;
                stackParent.IsEnabled = true;
            }
        }

        /// <summary>
        /// Clears the saved calendar by writing an empty string under the same key, then resets the
        /// picker. It hides the cancel image and lets the picker span both grid columns again.
        /// </summary>
        private async void OnCancelCalendarTapped(object sender, EventArgs e)
        {
            try
            {
                await SecureStorage.SetAsync(Helpers.NotificationHelper.CALENDAR, string.Empty);
                pickerCalendar.SelectedItem = null;
                imageCancelCalendar.IsVisible = false;
                Grid.SetColumnSpan(pickerCalendar, 2);
            }
            catch (Exception ex)
            {
                _ = Services.Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnCancelCalendarTapped", string.Empty, ex.ToString(), string.Empty, (Services.Session.User ?? new UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Reacts only to a non-null selection: it shows the cancel image and shrinks the picker to
        /// one column. Clearing the selection does not pass through this branch, so
        /// OnCancelCalendarTapped restores the layout itself.
        /// </summary>
        private void OnCalendarIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (pickerCalendar.SelectedItem != null)
                {
                    imageCancelCalendar.IsVisible = true;
                    Grid.SetColumnSpan(pickerCalendar, 1);
                }
            }
            catch (Exception ex)
            {
                _ = Services.Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnCalendarIndexChanged", string.Empty, ex.ToString(), string.Empty, (Services.Session.User ?? new UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Fades out the panel named by the sender's StyleId over 500 ms, then fades the icon grid
        /// in over another 500 ms. An unmatched StyleId hides no panel but still shows the grid. A
        /// sender that is not a View makes the switch throw, and the error is logged.
        /// </summary>
        private async void OnBackToIconTapped(object sender, EventArgs e)
        {
            try
            {
                switch ((sender as View).StyleId)
                {
                    // Besides hiding the info panel, this resets it to the loader state so it
                    // starts from the loader the next time it opens.
                    case "info":
                        await stackInfo.FadeTo(0, 500);
                        stackInfo.IsVisible = false;
                        stackInfoError.IsVisible = false;
                        stackInfoContent.IsVisible = false;
                        stackInfoLoader.IsVisible = true;
                        break;

                    case "password":
                        await stackChangePassword.FadeTo(0, 500);
                        stackChangePassword.IsVisible = false;
                        break;

                    case "transmission":
                        await stackTransmission.FadeTo(0, 500);
                        stackTransmission.IsVisible = false;
                        break;

                    case "calendar":
                        await stackCalendar.FadeTo(0, 500);
                        stackCalendar.IsVisible = false;
                        break;
                }

                // Opacity is set to 0 before the grid becomes visible, so the fade starts from
                // transparent.
                gridIcons.Opacity = 0;
                gridIcons.IsVisible = true;
                await gridIcons.FadeTo(1, 500);
            }
            catch (Exception ex)
            {
                _ = Services.Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnBackToIconTapped", string.Empty, ex.ToString(), string.Empty, (Services.Session.User ?? new UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Loads the connected user's data and switches the info panel to either content or error.
        /// It returns true only when a user was read, and stops the loader indicator on every path.
        /// </summary>
        private async Task<bool> GetUserInfo()
        {
            try
            {
                var responseString = await Services.ServiceClient.GetData("AuthWS/GetConnectedUserInfo", Navigation, false);
                if (!string.IsNullOrEmpty(responseString))
                {
                    var responseObj = Newtonsoft.Json.JsonConvert.DeserializeObject<WSResponse>(responseString);
                    // With no list item, an empty string is deserialized. If that yields no user,
                    // the session keeps the user it had and the error panel below is shown.
                    var user = responseObj.IsValid ? Newtonsoft.Json.JsonConvert.DeserializeObject<UserClient>((responseObj.RequestAcceptedInfo.ListData.FirstOrDefault() ?? string.Empty).ToString()) : null;
                    if (user != null)
                    {
                        // Replacing the session user also changes the username used by later log
                        // entries in these handlers.
                        Services.Session.User = user;

                        indicatorInfoLoader.IsRunning = false;
                        stackInfoLoader.IsVisible = false;
                        stackInfoContent.IsVisible = true;
                        stackInfoError.IsVisible = false;

                        labelUsername.Text = Services.Session.User.Username;
                        labelCompany.Text = Services.Session.User.CompanyName;
                        return true;
                    }
                }

                // Reached when the reply is empty, the response is not valid, or no user could be
                // read from it.
                indicatorInfoLoader.IsRunning = false;
                stackInfoLoader.IsVisible = false;
                stackInfoContent.IsVisible = false;
                stackInfoError.IsVisible = true;

                return false;
            }
            catch (Exception ex)
            {
                // The catch path shows the same error panel as a failed load, so the retry button
                // in OnInfoErrorClicked stays available.
                _ = Services.Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "GetUserInfo", string.Empty, ex.ToString(), string.Empty, (Services.Session.User ?? new UserClient()).Username, Services.Session.DeviceInfo, string.Empty));

                indicatorInfoLoader.IsRunning = false;
                stackInfoLoader.IsVisible = false;
                stackInfoContent.IsVisible = false;
                stackInfoError.IsVisible = true;

                return false;
            }
        }

        /// <summary>
        /// Retry handler: puts the info panel back into the loading state with the indicator
        /// running, then reloads. GetUserInfo decides which panel ends up visible.
        /// </summary>
        private async void OnInfoErrorClicked(object sender, EventArgs e)
        {
            try
            {
                stackInfoLoader.IsVisible = true;
                indicatorInfoLoader.IsRunning = true;
                stackInfoError.IsVisible = false;
                stackInfoContent.IsVisible = false;

                await GetUserInfo();
            }
            catch (Exception ex)
            {
                _ = Services.Logger.INSTANCE.SendLog(new Log(DateTime.Now, "UserPopup", "OnInfoErrorClicked", string.Empty, ex.ToString(), string.Empty, (Services.Session.User ?? new UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
            }
        }

        #endregion Events
    }
}
