/*
 * Event handlers and helpers for the main object page. They cover moving between pages of
 * sections, switching between view and edit mode, undo, cancel and save, position capture, the
 * photo and audio panels, the dimming overlay and rule validation. indexPages selects the page in
 * Session.Pages.Objects that ViewLayout draws into testLayout. OnEditTapped and Undo flip the same
 * view lists (ListComponents, ListPlus1N, ListNoElement1N, ListInvertVisible) in opposite
 * directions, and Undo restores Session.Pages and currentObject from the copyPages and
 * copyObjectDetail snapshots. Each method catches its own exceptions and sends them to
 * Logger.INSTANCE with the page and method name, so a failure is logged instead of reaching the
 * caller. Saving runs CheckAllRule, CheckAllRegex and CheckPrimaryObject in that order before the
 * confirmation popup opens.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using CalbeVo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EltaNia.UIControls;

using EltaNia.Helpers;

using Convert = System.Convert;

using Plugin.Media;

using Plugin.Media.Abstractions;
using Plugin.SimpleAudioPlayer;

using MediaManager;
using Xamarin.Essentials;
using EltaNia.Model;
using EltaNia.Services;
using EltaNia.Popup;
using Newtonsoft.Json.Linq;


namespace EltaNia.Pages
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Gives the label the bold font for the running platform, taken from the "BoldFont"
        /// resource. If that resource is missing or is not an OnPlatform&lt;string&gt;, the cast
        /// gives null, the Platforms access throws, and the error is only logged, so the label
        /// keeps its font.
        /// </summary>
        private void AddFontFamily(Label label)
        {
            try
            {
                var fontfamily = Application.Current.Resources["BoldFont"] as OnPlatform<string>;

                var iosFamily = "";
                var androidFamily = "";

                // SelectMany pairs each entry with every platform name it lists, so an entry
                // declared for both iOS and Android yields two pairs. If a later pair names the
                // same platform, it overwrites the earlier value.
                foreach (var (entry, platform) in fontfamily.Platforms.SelectMany(entry => entry.Platform,
                    (entry, platform) => (entry, platform)))
                {
                    if (platform.Equals(Device.iOS))
                        iosFamily = entry.Value.ToString();
                    else if (platform.Equals(Device.Android))
                        androidFamily = entry.Value.ToString();
                }

                // A running platform with no matching entry gets the empty string. Platforms other
                // than iOS and Android leave the label unchanged.
                if (Device.RuntimePlatform == Device.iOS)
                    label.FontFamily = iosFamily;
                else if (Device.RuntimePlatform == Device.Android)
                    label.FontFamily = androidFamily;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "AddFontFamily(Label label)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        public void RefreshView()
        {
            try
            {
                // The layout is emptied before ViewLayout draws the page at indexPages, so this
                // redraws the current page without changing which page is shown.
                testLayout.Children.Clear();
                ViewLayout(Session.Pages.Objects[indexPages]);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "RefreshView", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        public void SetLabelModifiedVisiblity(bool visibility = false)
        {
            try
            {
                // Both the label and HasModifiedUnsaved become true only when all three hold:
                // editing, components enabled, and visibility true. For example, editing with
                // components disabled and visibility true still hides the label and clears the
                // flag, and so does the default argument.
                if (IsEditing && IsComponentsEnabled && visibility)
                {
                    labelIsModified.IsVisible = true;
                    HasModifiedUnsaved = true;
                }
                else
                {
                    labelIsModified.IsVisible = false;
                    HasModifiedUnsaved = false;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "SetLabelModifiedVisiblity", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                // The error path also clears both, so a failure never leaves the unsaved flag set.
                labelIsModified.IsVisible = false;
                HasModifiedUnsaved = false;
            }
        }

        //CheckCondition
        void CheckCondition()
        {
            try
            {
                // Calls Init on each component in order. An exception from one component ends the
                // loop, so the components after it are not initialized, and it is logged once.
                foreach (ComponentObject cmp in ListComponents)
                {
                    cmp.Init();
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "CheckCondition", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        void OnPrevTapped(object sender, EventArgs e)
        {
            try
            {
                // At index 0 the tap does nothing. Unlike OnNextTapped, going back keeps
                // ListRegexChecker and the session lists.
                if (indexPages > 0)
                {
                    testLayout.Children.Clear();
                    indexPages--;
                    ViewLayout(Session.Pages.Objects[indexPages]);

                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "OnPrevTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        void OnNextTapped(object sender, EventArgs e)
        {
            try
            {
                // Moves only when a next page exists. With 3 pages and indexPages 2, the test 3 >
                // 3 is false and nothing changes.
                if (Session.Pages.Objects.Count > indexPages + 1)
                {
                    testLayout.Children.Clear();
                    // The regex checkers and session lists are reset before the index moves, so
                    // they start empty for the page drawn next.
                    ListRegexChecker = new List<RegexChecker>();
                    ClearSessionLists();
                    indexPages++;
                    ViewLayout(Session.Pages.Objects[indexPages]);
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "OnNextTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        public async void OnPinTapped(object sender, EventArgs e)
        {
            try
            {
                // Guarantees a list so that the Count checks below don't throw on an object that
                // has never had a position.
                if (currentObject.Object.Position == null)
                {
                    currentObject.Object.Position = new List<PositionObject>();
                }
                // With positions disabled in the app settings, the tap does nothing.
                if (Session.AppWithValues.App.PositionEnabled)
                {
                    //Serve a prendere la posizione manuale
                    if (Session.AppWithValues.App.ManualPosition)
                    {
                        // In manual mode a new position may be taken when components are enabled
                        // or the page is not editing. With saved positions, a popup lets the user
                        // add a new one or open the saved ones; with none, the current position
                        // goes straight into the object's list.
                        if (IsComponentsEnabled || !IsEditing)
                        {
                            if (currentObject.Object.Position.Count > 0)
                            {
                                await Navigation.PushPopupAsync(new ConfirmPopup("SavePosition", "Attenzione!", "È presente una o più posizioni, vuoi aggiungerne una nuova o caricare quelle salvate?", "Aggiungi", "Apri", currentObject, false, this));
                            }
                            else
                            {
                                await Session.GetCurrentPosition(currentObject.Object.Position);
                            }

                        }
                        else
                        {
                            // Reaching here means editing with components disabled, which is a
                            // read-only existing object. Exactly one position loads directly.
                            if (currentObject.Object.Position.Count == 1)
                            {
                                // The ?? covers a null element stored in the list, since Count is
                                // 1 here.
                                await Session.LoadPosition(currentObject.Object.Position.FirstOrDefault() ?? new PositionObject());

                            }
                            else
                            {
                                // In this branch IsEditing is true and IsComponentsEnabled is
                                // false already, so only the zero count decides. With 0 positions
                                // a toast appears; with 3, the user picks one in
                                // LoadPositionPopup.
                                if (IsEditing && !IsComponentsEnabled && currentObject.Object.Position.Count == 0)
                                {
                                    DependencyService.Get<IGetToast>().GetToast("Nessuna posizione disponibile");

                                }
                                else
                                {
                                    await Navigation.PushPopupAsync(new LoadPositionPopup(currentObject.Object.Position));
                                }
                            }
                        }
                    }
                    //Serve a prendere la posizione automatica
                    else
                    {
                        // Automatic mode never takes a new position on tap. It loads a single
                        // stored position, shows a toast for none when read-only editing, and
                        // otherwise opens the picker, which may get an empty list when components
                        // are enabled or not editing.
                        if (currentObject.Object.Position.Count == 1)
                        {
                            await Session.LoadPosition(currentObject.Object.Position.FirstOrDefault() ?? new PositionObject());
                        }
                        else
                        {
                            if (IsEditing && !IsComponentsEnabled && currentObject.Object.Position.Count == 0)
                            {
                                DependencyService.Get<IGetToast>().GetToast("Nessuna posizione disponibile");

                            }
                            else
                            {
                                await Navigation.PushPopupAsync(new LoadPositionPopup(currentObject.Object.Position));
                            }
                        }
                    }
                }
            }
            #region catch exception
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "OnPinTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            #endregion
        }

        async void OnUndoTapped(object sender, EventArgs e)
        {
            try
            {
                // Unsaved changes need confirmation; without them the undo runs at once.
                if (HasModifiedUnsaved)
                {
                    // IsPopupOpen is set before the popup is pushed, so repeated taps while it is
                    // true return instead of stacking more confirmation popups.
                    if (IsPopupOpen)
                    {
                        return;
                    }
                    IsPopupOpen = true;
                    await Navigation.PushPopupAsync(new ConfirmPopup("Undo", "Attenzione!", "Vuoi annullare le modifiche senza salvare?", "Sì", "No", this, true));
                }
                else
                {
                    Undo();
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "OnUndoTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        public void Undo()
        {
            try
            {
                this.IsEnabled = false;
                // Reverses OnEditTapped: components are disabled, the add views are hidden and the
                // empty-placeholder views are shown again.
                foreach (ComponentObject item in ListComponents)
                {
                    item.Component.IsEnabled = false;
                }
                foreach (View item in ListPlus1N)
                {
                    item.IsVisible = false;
                }
                foreach (View item in ListNoElement1N)
                {
                    item.IsVisible = true;
                }
                // ListInvertVisible is toggled, not set, so two toggles restore the original
                // state. This only lines up when each Undo follows one OnEditTapped.
                foreach (View item in ListInvertVisible)
                {
                    item.IsVisible = !item.IsVisible;
                }
                IsComponentsEnabled = false;
                // Session.Pages takes the snapshot, and a new snapshot is then built from it with
                // the PageList constructor. After that, copyPages and Session.Pages are different
                // references, and a later undo has its own snapshot object. currentObject is
                // restored the same way from copyObjectDetail.
                Session.Pages = copyPages;
                copyPages = new PageList(Session.Pages);
                currentObject = copyObjectDetail;
                copyObjectDetail = new ObjectDetail(copyObjectDetail);
                // Media views are reloaded from the restored currentObject so that they match it.
                LoadPhoto();
                LoadVideo();
                LoadAudio();
                stackSave.IsVisible = false;
                imageUndo.IsVisible = false;
                imageEdit.IsVisible = true;
                SetLabelModifiedVisiblity(false);
                PhotoSlider.EnableDisableComponent(false);
                audioView.EnableDisableComponent(false);

                // Drops the position added during this edit, but only while more than one remains.
                // A list of 3 goes to 2; a list of 1 is left as is.
                if (_hasTakedPosition && Session.ListPosition.Count > 1)
                {
                    Session.ListPosition.RemoveAt(Session.ListPosition.Count - 1);
                }
                _hasTakedPosition = false;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "Undo", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // Runs even when a step above threw, so the page is always redrawn and re-enabled.
                ViewLayout(Session.Pages.Objects[indexPages]);
                this.IsEnabled = true;
            }
        }

        public async void OnCancelTapped(object sender, EventArgs e)
        {
            try
            {
                this.IsEnabled = false;
                if (IsEditing)
                {
                    // Leaving at once is allowed when editing with nothing unsaved, that is,
                    // read-only, or enabled with no changes. A new object, or an edit with unsaved
                    // changes, goes to the confirmation below.
                    if (!IsComponentsEnabled || (IsComponentsEnabled && !HasModifiedUnsaved))
                    {
                        if (listObjectSavedPage != null)
                        {
                            listObjectSavedPage.InitializeList();
                        }
                        // Setting this makes the OnEditTapped retry timer return false on its next
                        // tick. The STOP_TIMER_GPS message sets the same flag through its
                        // subscription.
                        _hasTakedPosition = true;
                        Session.ListPosition = new List<PositionObject>();
                        MessagingCenter.Send<object>(this, NotificationHelper.STOP_TIMER_GPS);
                        await Navigation.PopModalAsync();
                        return;
                    }
                }
                // The subscription is made before the popup is pushed so that its answer is
                // received. It is removed only on a confirmed answer, and then the same exit steps
                // as above run.
                MessagingCenter.Subscribe<object, bool>(this, NotificationHelper.CANCEL_OBJECT, async (o, confirmed) =>
                     {
                         if (confirmed)
                         {
                             MessagingCenter.Unsubscribe<object, bool>(this, NotificationHelper.CANCEL_OBJECT);
                             if (listObjectSavedPage != null)
                             {
                                 listObjectSavedPage.InitializeList();
                             }
                             _hasTakedPosition = true;
                             Session.ListPosition = new List<PositionObject>();
                             MessagingCenter.Send<object>(this, NotificationHelper.STOP_TIMER_GPS);
                             await Navigation.PopModalAsync();
                         }
                     });
                await Navigation.PushPopupAsync(new ConfirmPopup("CancelObject", "Attenzione!", "Sei sicuro di voler uscire senza salvare?", "Sì", "No"));
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "OnCancelTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // Also runs after the early return, once PopModalAsync has finished.
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// Switches the page into edit mode, then tries to get a GPS fix in the background. It
        /// retries every 2 minutes until _hasTakedPosition becomes true, whether from a fix, from
        /// "STOP_TIMER_GPS", or from leaving the page. Each call replaces the "STOP_TIMER_GPS"
        /// subscription and the retries of the call before.
        /// </summary>
        public void OnEditTapped(object sender, EventArgs e)
        {
            try
            {
                this.IsEnabled = false;
                // Mirror of Undo: components are enabled, the add views are shown, the
                // placeholders are hidden and ListInvertVisible is toggled once.
                foreach (ComponentObject item in ListComponents)
                {
                    item.Component.IsEnabled = true;
                }
                foreach (View item in ListPlus1N)
                {
                    item.IsVisible = true;
                }
                foreach (View item in ListNoElement1N)
                {
                    item.IsVisible = false;
                }
                foreach (View item in ListInvertVisible)
                {
                    item.IsVisible = !item.IsVisible;
                }
                IsComponentsEnabled = true;
                imageEdit.IsVisible = false;
                stackSave.IsVisible = true;
                imageUndo.IsVisible = true;
                PhotoSlider.EnableDisableComponent(true);
                VideoSlider.EnableDisableComponent(true);
                audioView.EnableDisableComponent(true);
                // Unsubscribing first keeps a single STOP_TIMER_GPS handler, however many times
                // edit is tapped.
                MessagingCenter.Unsubscribe<object>(this, NotificationHelper.STOP_TIMER_GPS);
                MessagingCenter.Subscribe<object>(this, NotificationHelper.STOP_TIMER_GPS, (args) =>
                {
                    _hasTakedPosition = true;
                });
                // Each call takes a new token. After two taps _editRun is 2, so a timer started by
                // the first tap sees run 1 != 2 and stops.
                int run = ++_editRun;
                Task.Run(() =>
                {
                    // The first attempt runs on the main thread and is awaited. The two-minute
                    // timer starts only if that attempt did not set _hasTakedPosition.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await TakePosition();
                        if (!_hasTakedPosition)
                        {
                            Device.StartTimer(TimeSpan.FromMinutes(2), () =>
                            {
                                if (_hasTakedPosition || run != _editRun)
                                {
                                    return false;
                                }
                                // Each tick starts an attempt in the background and returns at
                                // once. The return value reflects the flag before that attempt
                                // ends, and a fix it finds stops the timer at the next tick
                                // through the check above.
                                Task.Run(async () =>
                                {
                                    await TakePosition();
                                });
                                return !_hasTakedPosition;
                            });
                        }
                    });
                });


            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "OnEditTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        public async void OnSaveTapped(object sender, EventArgs e)
        {
            try
            {
                this.IsEnabled = false;
                // Validation stops at the first failing check, without a popup. The finally block
                // still re-enables the page.
                if (!CheckAllRule())
                {
                    return;
                }
                if (!CheckAllRegex())
                {
                    return;
                }
                if (!CheckPrimaryObject())
                {
                    return;
                }
                // A media view is passed only when its feature is enabled in the app settings.
                // Otherwise the popup gets a newly created empty view in its place.
                await Navigation.PushPopupAsync(new ConfirmPopup("SaveObject", "Attenzione!", "Sei sicuro di voler salvare?", "Sì", "No", Session.AppWithValues.App.PhotoEnabled ? PhotoSlider : new SliderPhotoView(), currentObject, listObjectSavedPage, IsEditing, Session.AppWithValues.App.AudioEnabled ? audioView : new AudioView(), Session.AppWithValues.App.VideoEnabled ? VideoSlider : new SliderVideoView()));
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "OnSaveTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        public async void OnPhotoTapped(object sender, EventArgs e)
        {
            try
            {
                // Toggles the photo panel. Opening it first closes the audio panel, so the photo
                // and audio flags are not both set by these handlers. The overlay follows the open
                // state.
                if (isPhotoOpened)
                {
                    PhotoSlider.HidePanel();
                    isPhotoOpened = false;
                    ForegroundLayout.IsVisible = false;
                }
                else
                {
                    if (isAudioOpened)
                    {
                        audioView.HidePanel();
                        isAudioOpened = false;
                    }
                    PhotoSlider.ShowPanel();
                    await Navigation.PushPopupAsync(PhotoSlider);
                    // The flags are set only after the push completes. If PushPopupAsync throws,
                    // the state stays closed and the error is logged.
                    isPhotoOpened = true;
                    ForegroundLayout.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "OnPhotoTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }

        }

        public void HidePanel()
        {
            try
            {
                // Resets all three open flags and the overlay in one step, and stops the shared
                // audio player so nothing keeps playing once the panels are hidden.
                isPhotoOpened = false;
                isAudioOpened = false;
                isVideoOpened = false;
                ForegroundLayout.IsVisible = false;
                CrossSimpleAudioPlayer.Current.Stop();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "HidePanel", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        public async void OnAudioTapped(object sender, EventArgs e)
        {
            try
            {
                // Same toggle as OnPhotoTapped with the roles swapped: opening audio closes the
                // photo panel first.
                if (isAudioOpened)
                {
                    audioView.HidePanel();
                    isAudioOpened = false;
                    ForegroundLayout.IsVisible = false;
                }
                else
                {
                    if (isPhotoOpened)
                    {
                        PhotoSlider.HidePanel();
                        isPhotoOpened = false;
                    }
                    audioView.ShowPanel();
                    await Navigation.PushPopupAsync(audioView);
                    isAudioOpened = true;
                    ForegroundLayout.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "OnAudioTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        public void ShowBackground(bool indicator = false)
        {
            try
            {
                // The overlay changes are posted to the main thread, so this can be called from
                // background work. The busy indicator is shown only when requested.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ForegroundLayout.IsVisible = true;
                });
                if (indicator)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        indicatorBackground.IsVisible = true; indicatorBackground.IsRunning = true;
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "ShowBackground", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        public void HideBackground(bool indicator = false)
        {
            try
            {
                // Changes the views directly rather than posting to the main thread, and it always
                // stops and hides the indicator.
                ForegroundLayout.IsVisible = false;
                indicatorBackground.IsVisible = false;
                indicatorBackground.IsRunning = false;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "HideBackground", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Builds one RuleChecker per UI object in all four columns of each row and hands the list
        /// to CheckRule. In whole-form mode it walks every page and section; in section mode it
        /// walks only sectionDef, and a null sectionDef gives an empty list. Any exception returns
        /// false, which stops OnSaveTapped.
        /// </summary>
        public static bool CheckAllRule(bool isSection = false, SectionUIDefinition sectionDef = null)
        {
            try
            {
                List<RuleChecker> Rules = new List<RuleChecker>();
                if (!isSection)
                {
                    foreach (SectionUIList page in Session.Pages.Objects)
                    {
                        foreach (SectionUIDefinition section in page.Objects)
                        {
                            // Cloneable sections are skipped in whole-form mode. Section mode is
                            // the only path that collects their rules.
                            if (!section.CanCloneSection)
                            {
                                // An empty role list means visible to all. With roles [2, 5] and a
                                // user role of 3, the section's rules are left out.
                                if(section.ListRolesVisibility.Count ==0 || section.ListRolesVisibility.Contains(Session.User.RoleId))
                                {
                                    foreach (RowUI row in section.Objects)
                                    {
                                        List<BaseUIObject> uiObjects = new List<BaseUIObject>();
                                        uiObjects.AddRange(row.Column1.Objects);
                                        uiObjects.AddRange(row.Column2.Objects);
                                        uiObjects.AddRange(row.Column3.Objects);
                                        uiObjects.AddRange(row.Column4.Objects);

                                        foreach (BaseUIObject uiObj in uiObjects)
                                        {
                                            Rules.Add(new RuleChecker(uiObj, uiObj.ListRule));
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                else
                {
                    if (sectionDef != null)
                    {
                        foreach (RowUI row in sectionDef.Objects)
                        {
                            List<BaseUIObject> uiObjects = new List<BaseUIObject>();
                            uiObjects.AddRange(row.Column1.Objects);
                            uiObjects.AddRange(row.Column2.Objects);
                            uiObjects.AddRange(row.Column3.Objects);
                            uiObjects.AddRange(row.Column4.Objects);

                            foreach (BaseUIObject uiObj in uiObjects)
                            {
                                Rules.Add(new RuleChecker(uiObj, uiObj.ListRule));
                            }
                        }
                    }
                }
                // In whole-form mode, an object named by a Mandatory condition loses its checker
                // when ComponentObject.CheckCondition clears toManage.
                if (!isSection)
                {
                    List<RuleChecker> toRemove = new List<RuleChecker>();
                    foreach (RuleChecker item in Rules)
                    {
                        foreach (var condition in Session.AppContent.ListConditions)
                        {
                            // Conditions match on the object's Name. An object named by several
                            // Mandatory conditions can be queued more than once; the extra Remove
                            // calls just return false.
                            if (condition.CommandedObjects.Any(x => x.Object.Equals((item.Component as BaseUIObject).Name) && x.Action == ActionType.Mandatory))
                            {
                                bool toManage = true;
                                // toManage starts true, and only CheckCondition can clear it
                                // through the ref.
                                ComponentObject.CheckCondition(condition, (item.Component as BaseUIObject).Name, ref toManage);
                                if (!toManage)
                                {
                                    toRemove.Add(item);
                                }
                            }
                        }
                    }
                    // Removal happens after the scan, because changing Rules while it is being
                    // enumerated would throw.
                    foreach (RuleChecker item in toRemove)
                    {
                        Rules.Remove(item);
                    }
                }


                return CheckRule(Rules, isSection, sectionDef);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "MainPage", "CheckAllRule", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return false;
            }
        }
    }
}
