using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using EltaNia.Controls;
using EltaNia.Core;
using EltaNia.Core.Global;
using EltaNia.Core.Helper;
using EltaNia.Model;
using EltaNia.Model.API;
using EltaNia.Model.API.Request;
using EltaNia.Model.API.Response;
using Plugin.DeviceInfo;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Popup {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class UserPopup : PopupPage {
        /// <summary>
        /// Holds the display text of the transmission method last picked in the picker, not an
        /// index. SaveTransmissionMethod sends nothing while it is null or empty.
        /// </summary>
        string selectedTransmission = null;
        /// <summary>
        /// Calendar provider name. In ShowInfo it is seeded from the locally saved provider only
        /// while it is still empty, so a value picked earlier in the same popup survives a reload.
        /// </summary>
        string selectedCalendarProvider = null;
        UserAppSettings userSettings;

        #region Public

        /// <summary>
        /// Loads the settings, then resets which sections and fields are visible. On failure
        /// nothing changes and userSettings keeps its earlier value.
        /// </summary>
        public async void ShowInfo () {
            var resultUserSettings = await DataManager.GetUserSettings ();
            if (resultUserSettings.IsSuccess) {
                userSettings = resultUserSettings.Settings;
                // Hides the admin-only fields first, so a plain user never sees fields left
                // visible by an earlier call.
                stackLastName.IsVisible = false;
                stackEmail.IsVisible = false;
                stackPhone.IsVisible = false;
                switchGDPR2.IsVisible = false;
                labelGDPR2.IsVisible = false;

                if (IsMetaUser ()) {
                    stackLastName.IsVisible = true;
                    stackEmail.IsVisible = true;
                    stackPhone.IsVisible = true;
                    stackCalendar.IsVisible = true;
                    stackIconChangePassword.Margin = new Thickness (10, -20, 0, 0);
                    stackIconTransmission.Margin = new Thickness (10, -20, 0, 0);
                    pickerCalendar.IsEnabled = true;

                    // The saved provider is read only when none is selected yet, so a choice
                    // already made in the popup is not overwritten.
                    if (string.IsNullOrEmpty (selectedCalendarProvider)) {
                        CalendarManager calendarManager = new CalendarManager ();
                        var resultCalendar = calendarManager.GetSavedUserCalendarProvider ();
                        if (resultCalendar != null) {
                            selectedCalendarProvider = resultCalendar;
                        }
                    }

                    string selectedIndexCalendar = null;
                    pickerCalendar.Items.Clear ();

                    // The picker is rebuilt on every call. The selection is matched by exact
                    // string equality against Constants.Calendars, so a saved name with different
                    // casing leaves nothing selected.
                    foreach (string calendar in Constants.Calendars) {
                        pickerCalendar.Items.Add (calendar);
                        if (calendar == selectedCalendarProvider)
                            selectedIndexCalendar = calendar;
                    }

                    if (selectedIndexCalendar != null) {
                        pickerCalendar.SelectedIndex = pickerCalendar.Items.IndexOf (selectedIndexCalendar);
                    }
                }

                // This runs after the admin branch, so stackCalendar ends up hidden even for
                // admins. The branch above only fills the picker; the tab click shows the section.
                stackInfoContent.IsVisible = false;
                stackChangePassword.IsVisible = false;
                stackTransmission.IsVisible = false;
                stackCalendar.IsVisible = false;
                // The culture name is looked up from UserAppTheme. "en" uses the server index as
                // it stands, "fr" uses a locally mapped index, and any other culture leaves the
                // picker selection unchanged.
                switch (MultiLanguage.GetCurrentCultureName (Xamarin.Forms.Application.Current.UserAppTheme)) {
                case "en":
                    pickerTransmission.SelectedIndex = userSettings.TransmissionMethod;
                    break;
                case "fr":
                    pickerTransmission.SelectedIndex = userSettings.TransmissionMethodIndexLocal;
                    break;
                }
            }
        }
        #endregion Public

        /// <summary>
        /// Admins and CSO users get the extended profile: last name, email, phone, calendar and the
        /// server transmission lookup.
        /// </summary>
        bool IsMetaUser ()
        {
            return EltaNiaUser.Instance.IsUserAnAdmin || EltaNiaUser.Instance.IsUserACSO;
        }

        void LoadUserInfo ()
        {
            entryName.Text = userSettings.UserFirstName;
            if (IsMetaUser ()) {
                entryLastName.Text = userSettings.UserLastName;
                entryEmail.Text = userSettings.Email;
                entryPhone.Text = userSettings.Phone;

                labelGDPR2.Text = MultiLanguage.GetResource ("ConsentAccept");
                // AllowGDPRProcess is nullable. The consent switch and label are shown only when
                // the server has sent a value, so the cast below never sees null.
                if (userSettings.MetaSettings.AllowGDPRProcess != null) {
                    switchGDPR2.IsToggled = (bool)userSettings.MetaSettings.AllowGDPRProcess;
                    switchGDPR2.IsVisible = true;
                    labelGDPR2.IsVisible = true;
                }
            }
            MostRecentView ();
        }

        /// <summary>
        /// Highlights the first header tab, to match the info section shown after loading. The
        /// header children are read by index, so it relies on their order in the XAML.
        /// </summary>
        void MostRecentView ()
        {
            gridHeader.Children [0].SetDynamicResource (ScrollView.BackgroundColorProperty, "MaterialPrimaryBrush");
            gridHeader.Children [1].SetDynamicResource (Label.TextColorProperty, "WhiteOrBlack");
        }

        #region Events

        /// <summary>
        /// userSettings must already be set by ShowInfo before the popup appears. Otherwise the
        /// Password check throws. The loader stays up for non-admins, and also on a failed server
        /// lookup, until ShowError or another call hides it.
        /// </summary>
        protected override async void OnAppearing ()
        {
            base.OnAppearing ();
            ShowHideLoader (true);
            imageLock.IsVisible = true;
            imageTransmission.IsVisible = true;
            iamgeCalendar.IsVisible = true;
            // No stored password means the password tab cannot be used, so its button and icon are
            // disabled or hidden. The calendar icon is hidden in the same case.
            if (String.IsNullOrEmpty (userSettings.Password)) {
                buttonChangePassword.IsEnabled = false;
                buttonChangePassword.BackgroundColor = Constants.ColorLightGray;
                iamgeCalendar.IsVisible = false;
                imageLock.IsVisible = false;
            }

            buttonChangeTransmission.IsEnabled = true;
            buttonChangeTransmission.BackgroundColor = Constants.ColorExtraLightOrange;
            if (IsMetaUser ()) {
                var result = await userManager.GetUserAppSettings ();

                if (result.IsSuccess) {
                    stackIconTransmission.IsEnabled = true;
                    LoadUserInfo ();
                    pickerTransmission.Items.Clear ();
                    foreach (string transmission in Constants.Transmissions) {
                        pickerTransmission.Items.Add (transmission);
                    }
                    labelInfoTransmission.Text = result.Settings.TransmissionMethodName;
                    // The server index is used directly here, without the "fr" mapping that
                    // ShowInfo and the save paths apply.
                    pickerTransmission.SelectedIndex = result.Settings.TransmissionMethod;
                    ShowHideLoader (false);
                } else {

                    // A failed result with no Error object is taken to mean no network. Only that
                    // case offers a retry.
                    if (result.Error == null) {
                        // no internet
                        pickerTransmission.Items.Clear ();
                        labelInfoTransmission.Text = "";
                        ShowError (MultiLanguage.GetResource ("NoNetwork"), retry: true);
                        buttonChangeTransmission.IsEnabled = false;
                        buttonChangeTransmission.BackgroundColor = Constants.ColorLightGray;
                        // This is subscribed once per failed appearance. The handler removes
                        // itself after one run, so handlers do not pile up across retries.
                        buttonInfoError.Clicked += RetryLoadingTransmissionMethod;

                    } else {
                        ShowError (result.Error.Message);
                    }
                }
            }
        }

        /// <summary>
        /// The retry sends the user to the transmission tab rather than re-running OnAppearing.
        /// </summary>
        void RetryLoadingTransmissionMethod (object sender, EventArgs args)
        {
            OnIconClick (stackIconTransmission, null);
            buttonInfoError.Clicked -= RetryLoadingTransmissionMethod;
        }

        /// <summary>
        /// Hiding the loader hides the whole info overlay and its error panel. The content sections
        /// stay hidden until a tab is picked.
        /// </summary>
        void ShowHideLoader (bool show)
        {
            if (show) {
                stackInfo.IsVisible = true;
                stackInfoLoader.IsVisible = true;

                stackInfoContent.IsVisible = false;
                stackChangePassword.IsVisible = false;
                stackTransmission.IsVisible = false;
                stackCalendar.IsVisible = false;

                stackInfoError.IsVisible = false;
            } else {
                stackInfo.IsVisible = false;
                stackInfoError.IsVisible = false;
            }
        }

        /// <summary>
        /// With retry set, the info icon is loaded through the ImageResource markup extension by
        /// hand, because the source is built from constants at runtime.
        /// </summary>
        void ShowError (string error, bool retry = false)
        {
            if (retry) {
                ImageResourceExtension imageResourceExtension = new ImageResourceExtension () { Source = Constants.ImagesLocation + Constants.ImageDetails };
                var result = ((IMarkupExtension)imageResourceExtension).ProvideValue (null);
                imageInfo.Source = result as ImageSource;
            }

            stackInfo.IsVisible = true;
            stackInfoContent.IsVisible = false;
            stackInfoError.IsVisible = true;
            labelInfoError.SetDynamicResource (Label.TextColorProperty, "BackgroundNormalGray");
            labelInfoError.Text = error;
            buttonInfoError.IsVisible = false;
            if (retry)
                buttonInfoError.IsVisible = true;
        }

        /// <summary>
        /// Returning false lets the hardware back button behave as it does by default.
        /// </summary>
        protected override bool OnBackButtonPressed ()
        {
            return false;
        }

        void LogoutUser (object sender = null, EventArgs e = null)
        {
            EltaNiaUser.Instance.Logout ();
            ClosePopup ();
        }

        /// <summary>
        /// Plain users and limited users only ever save the consent flag. Admins send the full
        /// profile. When the calendar changed or a default workplace is set, the user is sent to
        /// the messages page instead of simply closing.
        /// </summary>
        async void SaveInfo (object sender, EventArgs e)
        {
            bool calendarChanged = false;

            if (!IsMetaUser () || EltaNiaUser.Instance.IsLimitedUser) {
                // Limited users take this path even when they are admins, so their name and
                // contact edits are thrown away.
                var result = await userManager.UpdateGDPRaccepted (switchGDPR2.IsToggled);

                if (result.IsSuccess) {
                    userSettings.MetaSettings.AllowGDPRProcess = switchGDPR2.IsToggled;

                    // Writing the local cache is best effort. A write failure is ignored, since
                    // the server already holds the change.
                    try {
                        // save user settings local
                        FileOperationHelper.WriteDataToJsonFile (userSettings, FileSystem.AppDataDirectory + @"/settings_" + userSettings.UserID + ".txt");
                    } catch (Exception) {
                    }
                } else {
                    await AppHelper.ShowDialog (result.Error.Message, MultiLanguage.GetResource ("AttentionTitle"), MultiLanguage.GetResource ("OkButton"));
                }
                ClosePopup ();
                return;
            }

            userSettings.UserFirstName = entryName.Text;
            userSettings.UserLastName = entryLastName.Text;
            userSettings.Email = entryEmail.Text;
            userSettings.Phone = entryPhone.Text;
            userSettings.MetaSettings.AllowGDPRProcess = switchGDPR2.IsToggled;

            FullUserSaveRequestApi request = new FullUserSaveRequestApi () {
                user = userSettings,
                entitlements = null,
                withEntitlements = false
            };

            // Visibility is read from the frame background colours that framePublic_Tapped sets.
            // If neither frame is highlighted, null is sent.
            request.user.MetaSettings.AccountVisibility = null;
            if (framePublic.BackgroundColor == Constants.ColorExtraLightOrange) {
                request.user.MetaSettings.AccountVisibility = Constants.AccountVisibilityPublic;
            } else if (framePrivate.BackgroundColor == Constants.ColorExtraLightOrange) {
                request.user.MetaSettings.AccountVisibility = Constants.AccountVisibilityPrivate;
            }
            // An empty picker (non-admins) keeps the provider that is already stored instead of
            // overwriting it with null.
            if (pickerCalendar.Items.Count > 0)
                selectedCalendarProvider = pickerCalendar.SelectedItem as string;
            request.user.MetaSettings.CalendarLink = selectedCalendarProvider;

            var resultSettings = await userManager.SaveUserSettings (request);

            if (resultSettings.IsSuccess) {
                // The server response replaces the local copy, so the cache below stores exactly
                // what the server returned.
                userSettings = resultSettings.Settings;

                try {
                    // save user settings local
                    FileOperationHelper.WriteDataToJsonFile (userSettings, FileSystem.AppDataDirectory + @"/settings_" + userSettings.UserID + ".txt");
                } catch (Exception) {
                }

                if (selectedCalendarProvider != null) {
                    CalendarManager calendarManager = new CalendarManager ();
                    var resultCalendar = calendarManager.SaveUserCalendarProvider (selectedCalendarProvider);
                    if (resultCalendar) {
                        // A non-null permission result clears the selection, so the next ShowInfo
                        // reloads the provider from saved storage.
                        var result = await calendarManager.CheckCalendarPermissions ();
                        selectedCalendarProvider = calendarManager.GetSavedUserCalendarProvider ();
                        if (result != null)
                            selectedCalendarProvider = null;
                        calendarChanged = true;
                    }
                }
            } else {
                await AppHelper.ShowDialog (resultSettings.Error.Message, MultiLanguage.GetResource ("AttentionTitle"), MultiLanguage.GetResource ("OkButton"));
            }

            // userSettings here may be the pre-save copy if saving failed, so DefaultWorkPlaceID
            // can still send the user to the messages page after an error dialog.
            if (calendarChanged || userSettings.DefaultWorkPlaceID != 0) {
                // Get the user logout tile and label from json
                const string fileName = @"LatestMessages.txt";
                DataTile userLogoutDataTile = null;
                try {
                    var fileInfo = FileOperationHelper.ReadDataFromJsonFile<LatestMessagesInfo> (fileName, CacheTimeFrame.IgnoreTimeFrame);

                    // SingleOrDefault throws when more than one logout tile exists. The catch then
                    // swallows that, along with a missing or unreadable cache file.
                    if (fileInfo.Error == null)
                        userLogoutDataTile = fileInfo.InformationData.DataTiles.SingleOrDefault (dt => dt.DataTileTypeName == Constants.MessageAboutLogOut);
                } catch (Exception) {
                }

                // The tile command closes the popup and then logs out. LogoutUser closes it a
                // second time.
                DataTileTapCommand userLogoutCommand = new DataTileTapCommand (async (parameter) => {
                    ClosePopup ();

                    LogoutUser ();
                });

                MessagesPage messagespage = MessagesPage.NewPage (userSettings.UserID, userSettings.ClientId, null, new List<DataTileTapCommand> () { userLogoutCommand });

                await Navigation.PushAsync (messagespage, false);
            } else
                ClosePopup ();
        }

        /// <summary>
        /// Every tab is reset to unselected and then the sender is highlighted. Children[0] and
        /// Children[1] are taken to be the icon background and the label, in that order, inside
        /// each tab stack.
        /// </summary>
        async void OnIconClick (object sender, EventArgs e)
        {
            StackLayout stackSelected = sender as StackLayout;
            if (stackSelected == null)
                return;

            stackInfoContent.IsVisible = false;
            stackChangePassword.IsVisible = false;
            stackTransmission.IsVisible = false;
            stackCalendar.IsVisible = false;

            stackIconInfo.Children [0].SetDynamicResource (ScrollView.BackgroundColorProperty, "WhiteOrBlack");
            stackIconChangePassword.Children [0].SetDynamicResource (ScrollView.BackgroundColorProperty, "WhiteOrBlack");
            stackIconTransmission.Children [0].SetDynamicResource (ScrollView.BackgroundColorProperty, "WhiteOrBlack");
            stackIconCalendar.Children [0].SetDynamicResource (ScrollView.BackgroundColorProperty, "WhiteOrBlack");

            stackIconInfo.Children [1].SetDynamicResource (Label.TextColorProperty, "BlackOrWhite");
            stackIconChangePassword.Children [1].SetDynamicResource (Label.TextColorProperty, "BlackOrWhite");
            stackIconTransmission.Children [1].SetDynamicResource (Label.TextColorProperty, "BlackOrWhite");
            stackIconCalendar.Children [1].SetDynamicResource (Label.TextColorProperty, "BlackOrWhite");

            stackSelected.Children [0].SetDynamicResource (ScrollView.BackgroundColorProperty, "MaterialPrimaryBrush");
            stackSelected.Children [1].SetDynamicResource (Label.TextColorProperty, "WhiteOrBlack");

            if (stackSelected == stackIconInfo) {
                stackInfoContent.IsVisible = true;
            } else if (stackSelected == stackIconChangePassword) {
                stackChangePassword.IsVisible = true;
            } else if (stackSelected == stackIconTransmission) {
                stackTransmission.IsVisible = true;
                buttonChangeTransmission.IsEnabled = true;
                buttonChangeTransmission.BackgroundColor = Constants.ColorExtraLightOrange;

                labelInfoTransmissionTitle.IsVisible = true;
                pickerTransmission.IsVisible = true;
                pickerTransmission.IsEnabled = true;
                labelInfoTransmission.IsVisible = true;

                // call just if user is meta user
                if (IsMetaUser ()) {
                    // For admins the save button starts disabled until the picker selects a
                    // different method.
                    buttonChangeTransmission.IsEnabled = false;
                    buttonChangeTransmission.BackgroundColor = Constants.ColorLightGray;
                    labelInfoTransmission.Text = "";

                    // stackInfoContent was hidden above, so this check is false whenever this line
                    // is reached and the server call inside does not run.
                    if (stackInfoContent.IsVisible) {
                        var result = await userManager.GetUserAppSettings ();

                        if (result.IsSuccess) {
                            labelInfoTransmission.Text = result.Settings.TransmissionMethodName;
                            labelInfoTransmissionTitle.IsVisible = true;
                            pickerTransmission.IsVisible = true;
                            pickerTransmission.IsEnabled = true;
                            labelInfoTransmission.IsVisible = true;
                            labelInfoTransmission.Text = selectedTransmission;
                        } else {

                            if (result.Error == null) {
                                // no internet
                                stackInfoContent.IsVisible = false;
                                ShowError (MultiLanguage.GetResource ("NoNetwork"));
                            } else {
                                ShowError (result.Error.Message);
                            }
                        }
                    }

                    stackInfoError.IsVisible = false;
                }
            } else if (sender == stackIconCalendar) {
                stackCalendar.IsVisible = true;
            }
        }

        /// <summary>
        /// Fields that are hidden for non-admins are skipped, so a plain user only needs a first
        /// name. All missing fields are listed in one message.
        /// </summary>
        bool ValidateInputFields ()
        {
            bool result = true;
            string errorMessage = MultiLanguage.GetResource ("FillMessage");

            if (string.IsNullOrEmpty (entryName.Text)) {
                errorMessage += "\n- " + MultiLanguage.GetResource ("Name");
                result = false;
            }
            if (string.IsNullOrEmpty (entryLastName.Text) && entryLastName.IsVisible) {
                errorMessage += "\n- " + MultiLanguage.GetResource ("LastName");
                result = false;
            }
            if (string.IsNullOrEmpty (entryEmail.Text) && entryEmail.IsVisible) {
                errorMessage += "\n- " + MultiLanguage.GetResource ("Email");
                result = false;
            }
            if (string.IsNullOrEmpty (entryPhone.Text) && entryPhone.IsVisible) {
                errorMessage += "\n- " + MultiLanguage.GetResource ("Phone");
                result = false;
            }

            if (!result) {
                resultStatus.Text = errorMessage;
                resultStatus.TextColor = Constants.ColorRed;
                stackResult.IsVisible = true;
            }
            return result;
        }

        /// <summary>
        /// The handler is shared by both visibility frames. Whichever was tapped gets the highlight
        /// colour, and the other is reset to white.
        /// </summary>
        void framePublic_Tapped (object sender, EventArgs e)
        {
            // sender is either of type Xamarin.Forms.Frame or EltaNia.Controls.ExtendedFrame
            Xamarin.Forms.Frame frame = sender as Xamarin.Forms.Frame;
            frame.BackgroundColor = Constants.ColorExtraLightOrange;
            if (frame == framePublic) {
                labelPublic.SetDynamicResource (Label.TextColorProperty, "Orange");
                labelPrivate.SetDynamicResource (Label.TextColorProperty, "BlackOrWhite");
                framePrivate.BackgroundColor = Constants.ColorWhite;
            }
            if (frame == framePrivate) {
                labelPrivate.SetDynamicResource (Label.TextColorProperty, "Orange");
                labelPublic.SetDynamicResource (Label.TextColorProperty, "BlackOrWhite");
                framePublic.BackgroundColor = Constants.ColorWhite;
            }
        }

        /// <summary>
        /// Each empty or mismatched field stops the method at the first problem and marks only that
        /// field.
        /// </summary>
        async void ChangePassword (object sender, EventArgs e)
        {
            // check and return if wrong set inputs
            if (string.IsNullOrEmpty (OldPass.Text)) {
                OldPass.SetDynamicResource (Frame.BorderColorProperty, "Red");
                resultStatus.Text = MultiLanguage.GetResource ("SetPasswordOldPassword");
                resultStatus.TextColor = Constants.ColorRed;
                stackResult.IsVisible = true;
                return;
            }
            if (string.IsNullOrEmpty (NewPass.Text)) {
                NewPass.SetDynamicResource (Frame.BorderColorProperty, "Red");
                resultStatus.Text = MultiLanguage.GetResource ("SetPasswordNewPassword");
                resultStatus.TextColor = Constants.ColorRed;
                stackResult.IsVisible = true;
                return;
            }
            if (string.IsNullOrEmpty (ConfirmNewPass.Text)) {
                ConfirmNewPass.SetDynamicResource (Frame.BorderColorProperty, "Red");
                resultStatus.Text = MultiLanguage.GetResource ("SetPasswordConfirmPassword");
                resultStatus.TextColor = Constants.ColorRed;
                stackResult.IsVisible = true;
                return;
            }
            if (NewPass.Text != ConfirmNewPass.Text) {
                ConfirmNewPass.SetDynamicResource (Frame.BorderColorProperty, "Red");
                resultStatus.Text = MultiLanguage.GetResource ("SetPasswordConfirmPasswordError");
                resultStatus.TextColor = Constants.ColorRed;
                stackResult.IsVisible = true;
                return;
            }

            // disable button to stop multiple click
            buttonChangePassword.IsEnabled = false;
            buttonCloseChangePassword.IsEnabled = false;
            stackResult.IsVisible = false;

            ChangePasswordRequestApi data = new ChangePasswordRequestApi () {
                userID = userSettings.UserID,
                userOldPass = OldPass.Text,
                userNewPass = NewPass.Text
            };
            var result = await userManager.ChangePassword (data);

            if (result.Success) {
                stackResult.IsVisible = true;
                resultStatus.Text = result.StatusMessage;
                resultStatus.TextColor = Constants.ColorGreen;
            } else {
                // On failure StatusMessage is expected to look like "code|text". A message without
                // '|' throws IndexOutOfRangeException here.
                resultStatus.Text = result.StatusMessage.Split ('|') [1];
                resultStatus.TextColor = Constants.ColorRed;
                stackResult.IsVisible = true;
            }

            // The buttons are enabled again only after the await, so there can never be two
            // requests in flight at once.
            buttonChangePassword.IsEnabled = true;
            buttonCloseChangePassword.IsEnabled = true;
        }

        void pickerTransmission_SelectedIndexChanged (object sender, EventArgs e)
        {
            Picker picker = sender as Picker;
            if (picker == null)
                return;

            string selectedIndex = null;
            if (pickerTransmission.Items.Count > 0) {
                selectedIndex = picker.SelectedItem as string;

                // Under "fr", picker positions are mapped back to server indexes with IndexOf. For
                // example, a map of [2,0,1] with position 0 selected gives index 1. A position
                // that is not in the map gives -1.
                int newIndex = MultiLanguage.GetCurrentCultureName (Application.Current.UserAppTheme) == "fr" ? EltaNiaUser.Instance.CompanyIndexMapAppLocal.IndexOf (picker.SelectedIndex) : picker.SelectedIndex;
                // Choosing the method already stored clears the pending-change text and disables
                // save.
                if (userSettings.TransmissionMethod == newIndex) {
                    resultTransmissionStatus.Text = "";
                    labelInfoTransmission.Text = "";
                    labelInfoTransmission.IsVisible = false;
                    resultTransmissionStatus.TextColor = Constants.ColorGreen;
                    buttonChangeTransmission.IsEnabled = false;
                    buttonChangeTransmission.BackgroundColor = Constants.ColorLightGray;
                } else {
                    selectedTransmission = selectedIndex;
                    labelInfoTransmission.Text = selectedIndex;
                    labelInfoTransmission.IsVisible = true;
                    buttonChangeTransmission.IsEnabled = true;
                    buttonChangeTransmission.BackgroundColor = Constants.ColorExtraLightOrange;
                    resultTransmissionStatus.Text = MultiLanguage.GetResource ("ChangeTransmission").Replace ("@selectedMethod", selectedIndex);
                    resultTransmissionStatus.TextColor = Constants.ColorRed;
                }
            }
        }

        void pickerCalendar_SelectedIndexChanged (object sender, EventArgs e)
        {
            Picker picker = sender as Picker;
            if (picker == null)
                return;

            if (pickerCalendar.Items.Count > 0) {
                string selectedIndex = picker.SelectedItem as string;
                if (selectedCalendarProvider == selectedIndex) {
                } else {
                    resultTransmissionStatus.Text = MultiLanguage.GetResource ("CalendarProvider").Replace ("@provider", selectedIndex);
                    labelCalendar.IsVisible = true;
                    labelInfoCalendar.IsVisible = true;
                    // Providers after the first two are shown with a beta note, and the first two
                    // with a not-saved warning.
                    if (pickerCalendar.SelectedIndex > 1) {
                        labelInfoCalendar.TextColor = Constants.ColorGreen;
                        labelInfoCalendar.Text = MultiLanguage.GetResource ("BetaStatusCalendar");
                    } else {
                        labelInfoCalendar.TextColor = Constants.ColorRed;
                        labelInfoCalendar.Text = MultiLanguage.GetResource ("ChangesNotSaved");
                    }
                }
            }
        }

        /// <summary>
        /// newMethodName is the resource key for the selected text, unless the resource file is
        /// empty, in which case the raw display text is sent.
        /// </summary>
        public async Task SaveTransmissionMethod (object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty (selectedTransmission)) {
                string resource;
                if (MultiLanguage.GetResourcesFileEmptyStatus () == true) {
                    resource = selectedTransmission;
                } else {
                    resource = MultiLanguage.GetResourceViaValue (selectedTransmission);
                }

                int newIndex = MultiLanguage.GetCurrentCultureName (Application.Current.UserAppTheme) == "fr" ? EltaNiaUser.Instance.CompanyIndexMapAppLocal.IndexOf (pickerTransmission.SelectedIndex) : pickerTransmission.SelectedIndex;

                ChangeTransmissionMethodRequestApi request = new ChangeTransmissionMethodRequestApi () {
                    userID = userSettings.UserID,
                    newMethodIndex = newIndex,
                    newMethodName = resource
                };

                var result = await userManager.ChangeTransmissionMethod (request);
                if (result.Success) {
                    // The mapped server index is stored so that the comparison in
                    // pickerTransmission_SelectedIndexChanged stays correct.
                    userSettings.TransmissionMethod = newIndex;
                    labelInfoTransmission.Text = "";
                    resultTransmissionStatus.Text = MultiLanguage.GetResource ("TransmissionMethodSaveSucsess").Replace ("@selectedMethod", selectedTransmission);
                    resultTransmissionStatus.TextColor = Constants.ColorGreen;
                } else {
                    resultTransmissionStatus.Text = MultiLanguage.GetResource ("TransmissionMethodSaveError");
                    resultTransmissionStatus.TextColor = Constants.ColorRed;
                }
                buttonChangeTransmission.IsEnabled = false;
                buttonChangeTransmission.BackgroundColor = Constants.ColorLightGray;
            }
        }

        /// <summary>
        /// After a successful update, the settings are refetched with forceRefresh to refresh the
        /// cache. A failure during that refetch is ignored and true is still returned.
        /// </summary>
        async Task<bool> UpdateAppSettings (AppSettingsRequestApi clientSettings)
        {
            var result = await userManager.UpdateUserAppSettings (clientSettings);

            if (result) {
                try {
                    await userManager.GetUserAppSettings (forceRefresh: true);
                } catch (Exception) {
                }
            } else {
                await AppHelper.ShowDialog (MultiLanguage.GetResource ("ErrorGeneralMessage"), MultiLanguage.GetResource ("AttentionTitle"), MultiLanguage.GetResource ("OkButton"));
            }
            return result;
        }

        /// <summary>
        /// This only closes the popup. The calendar itself is saved in SaveInfo.
        /// </summary>
        public async Task SaveSelectedCalendar (object sender, EventArgs e)
        {
            if (pickerCalendar.Items.Count > 0) {
                ClosePopup ();
            }
        }

        void imageCancelCalendar_Tapped (object sender, EventArgs e)
        {
            labelCalendar.IsVisible = false;
            labelInfoCalendar.IsVisible = false;
            resultStatus.Text = "";
            resultStatus.TextColor = Constants.ColorGreen;
        }

        void ReloadDeviceID (object sender, EventArgs e)
        {
            OnIconClick (stackIconTransmission, null);
        }

        #endregion Events
    }
}
