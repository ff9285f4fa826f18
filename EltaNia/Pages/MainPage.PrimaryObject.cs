/*
 * Checks that every field listed as required by the session's primary object has a value, and
 * reads plain values out of Xamarin.Forms controls; it also clears the session regex lists and
 * handles taps that open or close the video, audio and photo panels or the edit popups.
 * CheckPrimaryObject walks the shared Session page tree and Session.AppContent conditions. It
 * stops at the first empty visible required field, shows a toast naming the field and its page,
 * and returns false. The media handlers share the isVideoOpened, isAudioOpened and isPhotoOpened
 * flags with the ForegroundLayout overlay, and the back button is swallowed.
 */
using CalbeVo;
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Popup;
using EltaNia.Services;
using EltaNia.UIControls;
using Newtonsoft.Json;
using Plugin.Geolocator;
using Plugin.InputKit.Shared.Controls;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Pages
{
    public partial class MainPage : ContentPage
    {
        private bool CheckPrimaryObject()
        {
            try
            {
                // A CIF primary object skips the whole walk and always passes.
                if (Session.Pages.PrimaryObject.Type == CalbeVo.EnumPrimaryObject.CIF)
                    return true;
                // Counted from 1, so the first page is reported as "pagina 1".
                var pageNumber = 0;
                foreach (var page in Session.Pages.Objects)
                {
                    pageNumber++;
                    foreach (var section in page.Objects)
                    {
                        foreach (var row in section.Objects)
                        {
                            // The four columns are flattened in order, so within a row an empty
                            // field in Column1 is reported before one in Column4.
                            List<BaseUIObject> objList = new List<BaseUIObject>();
                            objList.AddRange(row.Column1.Objects);
                            objList.AddRange(row.Column2.Objects);
                            objList.AddRange(row.Column3.Objects);
                            objList.AddRange(row.Column4.Objects);
                            foreach (var objectUi in objList)
                            {
                                if (Session.Pages.PrimaryObject.ListObjectsName.Contains(objectUi.Name))
                                {
                                    // A null Value counts as empty, and so does a value that is
                                    // only spaces, because it is converted to text and trimmed.
                                    if (string.IsNullOrEmpty((objectUi.Value ?? string.Empty).ToString().Trim()))
                                    {
                                        var isHiddenByCondition = false;


                                        // Every condition is scanned, and once any of them hides
                                        // the field the flag stays true; a later condition cannot
                                        // clear it.
                                        foreach (var condition in Session.AppContent.ListConditions)
                                        {
                                            if (condition.CommandedObjects.Any(x => x.Object.Equals(objectUi.Name)))
                                            {
                                                // Only the first commanded entry for this name is
                                                // used, even if the condition lists the same object
                                                // more than once.
                                                var comm = condition.CommandedObjects.First(x => x.Object.Equals(objectUi.Name));
                                                // Called on the condition's commander before
                                                // CheckCondition runs; its return value is not used.
                                                ObjectCreater.Instance.GetValueOfComponent(condition.Commander, Session.Pages.Objects);
                                                // The check starts as true and is passed by ref, so
                                                // it stays true unless CheckCondition sets it to
                                                // false.
                                                var check = true;
                                                ComponentObject.CheckCondition(condition, comm.Object, ref check);
                                                // Only a Show action whose condition evaluates false
                                                // exempts the field; other actions leave it
                                                // required.
                                                if (comm.Action == ActionType.Show && !check)
                                                    isHiddenByCondition = true;
                                            }
                                        }
                                        if (!isHiddenByCondition)
                                        {
                                            // The trimmed Label is preferred as the name shown to
                                            // the user; the fallbacks below apply only when it is
                                            // empty or blank.
                                            var fieldName = string.IsNullOrEmpty(objectUi.Label) ? string.Empty : objectUi.Label.Trim();
                                            if (string.IsNullOrEmpty(fieldName))
                                            {
                
                                                    // File, photo, capture and signature fields,
                                                    // buttons, checkboxes, toggles and filters go
                                                    // straight to Object.Name. Other types try the
                                                    // trimmed Placeholder first, so an unlabeled Entry
                                                    // with placeholder "Email" is reported as "Email".
                                                    if (objectUi.Object.Type != CalbeVo.TypeUI.File_Signature &&
                                                       objectUi.Object.Type != CalbeVo.TypeUI.File_Photo &&
                                                       objectUi.Object.Type != CalbeVo.TypeUI.File_Capture &&
                                                       objectUi.Object.Type != CalbeVo.TypeUI.Button &&
                                                       objectUi.Object.Type != CalbeVo.TypeUI.CheckBox &&
                                                       objectUi.Object.Type != CalbeVo.TypeUI.ToggleButton &&
                                                       objectUi.Object.Type != CalbeVo.TypeUI.Filter)
                                                    {
                                                        fieldName = (objectUi.Placeholder ?? string.Empty).ToString().Trim();
                                                        if (string.IsNullOrEmpty(fieldName))
                                                            fieldName = objectUi.Object.Name;
                                                    }
                                                    else
                                                        fieldName = objectUi.Object.Name;
                                                
                                            }

                                            // Returns at the first missing field, so each call
                                            // reports at most one field.
                                            DependencyService.Get<IGetToast>().GetToast($"Il campo {fieldName} in pagina {pageNumber} è obbligatorio");
                                            return false;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // An exception is logged and the check fails, so an error blocks the caller just
                // as a missing field would.
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "MainPage", "CheckPrimaryObject", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new CalbeVo.UserClient()).Username, Session.DeviceInfo));
                return false;
            }
        }
        /// <summary>
        /// Maps a control to its current value. Entry, Editor and Picker give text or the selected
        /// item, or "" when null. DatePicker gives a DateTime, TimePicker a TimeSpan and Slider a
        /// double. Switch gives the text "True" or "False", and BaseUIObject gives its Value.
        /// Anything else, including null, gives "".
        /// </summary>
        public static object ReturnComponentValue(object obj)
        {
            try
            {
                object retObj = null;
                if (obj is Entry)
                {
                    retObj = (obj as Entry).Text ?? string.Empty;
                }
                else if (obj is DatePicker)
                {
                    retObj = (obj as DatePicker).Date;
                }
                else if (obj is Picker)
                {
                    retObj = (obj as Picker).SelectedItem ?? string.Empty;
                }
                else if (obj is Switch)
                {
                    retObj = (obj as Switch).IsToggled.ToString();
                }
                else if (obj is Slider)
                {
                    retObj = (obj as Slider).Value;
                }
                else if (obj is Editor)
                {
                    retObj = (obj as Editor).Text ?? string.Empty;
                }
                else if (obj is TimePicker)
                {
                    retObj = (obj as TimePicker).Time;
                }
                else if (obj is BaseUIObject)
                {
                    retObj = (obj as BaseUIObject).Value;
                }
                else
                {
                    retObj = string.Empty;
                }
                // The coalesce also covers a BaseUIObject whose Value is null, so callers never
                // get null back.
                return retObj ?? string.Empty;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "MainPage", "ReturnComponentType(object obj)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new CalbeVo.UserClient()).Username, Session.DeviceInfo));
                // An exception is logged and then treated like an unknown control.
                return string.Empty;
            }
        }
        /// <summary>
        /// Empties both session regex collections; any exception is logged and swallowed.
        /// </summary>
        private void ClearSessionLists()
        {
            try
            {
                Session.RegexMatches.Clear();
                Session.RegularExpressions.Clear();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "MainPage", "ClearSessionLists", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new CalbeVo.UserClient()).Username, Session.DeviceInfo));
            }
        }

        /// <summary>
        /// Toggles the video panel: when it is open the tap closes it and hides the overlay.
        /// </summary>
        public async void OnVideoTapped(object sender, EventArgs e)
        {
            try
            {
                
                if (isVideoOpened)
                {
                    VideoSlider.HidePanel();
                    isVideoOpened = false;
                    ForegroundLayout.IsVisible = false;
                    return;
                }
                // Only the audio panel is closed before video opens; an open photo panel is left
                // as it is.
                if (isAudioOpened)
                {
                    audioView.HidePanel();
                    isAudioOpened = false;
                }
                VideoSlider.ShowPanel();
                // The flags and overlay are set only after the popup push completes.
                await Navigation.PushPopupAsync(VideoSlider);
                isVideoOpened = true;
                ForegroundLayout.IsVisible = true;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "MainPage", "OnPhotoTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new CalbeVo.UserClient()).Username, Session.DeviceInfo));
            }
        }

        /// <summary>
        /// Closes every media panel that is open and hides the overlay; with nothing open the tap
        /// does nothing.
        /// </summary>
        private void OnBackgroundTapped(object sender, EventArgs e)
        {
            try 
            {
                if (isAudioOpened)
                {
                    audioView.HidePanel();
                    isAudioOpened = false;
                    ForegroundLayout.IsVisible = false;
                }
                if (isPhotoOpened)
                {
                    PhotoSlider.HidePanel();
                    isPhotoOpened = false;
                    ForegroundLayout.IsVisible = false;
                }
                if (isVideoOpened)
                {
                    VideoSlider.HidePanel();
                    isVideoOpened = false;
                    ForegroundLayout.IsVisible = false;
                }
            } catch(Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "MainPage", "OnBackgroundTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new CalbeVo.UserClient()).Username, Session.DeviceInfo));
            }
        }
        private async void OnContentTapped(object sender, EventArgs e)
        {
            try
            {
                // Blocks further popups while one is shown; the flag is set before each push, so a
                // second tap during the await returns here.
                if (IsPopupOpen)
                    return;

                // In edit mode, when components are disabled but the record can be modified, the
                // user is asked whether to enable editing; the popup is keyed "AbilityContent".
                if (IsEditing && !IsComponentsEnabled && currentObject!=null && currentObject.CanModify)
                {
                    IsPopupOpen = true;
                    await Navigation.PushPopupAsync(new ConfirmPopup("AbilityContent", "Attenzione!", "Al momento la modifica è disabilitata, vuoi abilitarla?", "Sì", "No", this));
                }
                else if (IsEditing && currentObject!=null && !currentObject.CanModify)
                {
                    IsPopupOpen = true;
                    await Navigation.PushPopupAsync(new ConfirmPopup("CantModify", "Attenzione!", "Non è possibile modificare il record", "OK", this));
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "MainPage", "OnContentTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new CalbeVo.UserClient()).Username, Session.DeviceInfo));
            }
        }
       
        /// <summary>
        /// Returning true marks the hardware back press as handled, so it never pops this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
