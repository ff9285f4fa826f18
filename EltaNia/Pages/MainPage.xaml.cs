/*
 * Builds the data-entry form page for one object, either a new one or a saved one being edited,
 * and wires up its photo, video and audio attachment views and their badges. The first constructor
 * sets icons, lists, the recorder and which feature grids show, and may start automatic GPS
 * acquisition; the other two chain into it and then fill the shared Session.Pages before calling
 * ViewLayout. State is shared through statics and Session: indexPages, currentObject,
 * Session.Pages and Session.ListPosition. CheckPermissions and TakePosition coordinate through the
 * _isGettingPosition and _hasTakedPosition flags. Each method logs any exception through Logger
 * and swallows it.
 */
using EltaNia.Services;
using EltaNia.UIControls;
using Plugin.AudioRecorder;
using Rg.Plugins.Popup.Services;
using CalbeVo;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using EltaNia.Model;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Calendars;
using Newtonsoft.Json;
using Action = CalbeVo.Action;
using Xamarin.Essentials;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using Plugin.Geolocator;
using System.Net.Http;
using EltaNia.Helpers;
using Plugin.Media;
using ZXing.Net.Mobile.Forms;
using System.IO;
using FFImageLoading.Forms;

namespace EltaNia.Pages
{
    public partial class MainPage : ContentPage
    {
        public bool IsEditing { get; set; }
        /// <summary>
        /// Index of the page being shown; static, so it is shared by every MainPage instance, and
        /// both data-loading constructors reset it to 0.
        /// </summary>
        public static int indexPages = 0;
        public static int CountCheck = 0;

        public bool IsComponentsEnabled { get; set; }
        public bool IsPopupOpen { get; set; }

        public int MaxRowColumn = 0; //Identifica il massimo numero di campi di tutte le righe

        public bool HasModifiedUnsaved { get; set; }

        private SliderPhotoView PhotoSlider;
        private SliderVideoView VideoSlider;
        private ListObjectSaved listObjectSavedPage;
        /// <summary>
        /// Created in the first constructor with automatic stopping on silence and on timeout
        /// turned off, so a recording runs until it is stopped explicitly.
        /// </summary>
        private AudioRecorderService recorder;
        /// <summary>
        /// Both copies are made only in the editing constructor, through copy constructors, before
        /// any change is applied to Session.Pages or currentObject.
        /// </summary>
        private PageList copyPages;
        private ObjectDetail copyObjectDetail;
        /// <summary>
        /// Static: the first constructor replaces it with an empty ObjectDetail, and the editing
        /// constructor then replaces it with the object being edited.
        /// </summary>
        public static ObjectDetail currentObject;
        private string currentJson;
        private AudioView audioView;
        private bool isAudioOpened;
        private bool isPhotoOpened;
        private bool isVideoOpened;
        private List<RegexChecker> ListRegexChecker;
        private List<ComponentObject> ListComponents;
        private List<View> ListPlus1N;
        private List<View> ListNoElement1N;
        private List<View> ListInvertVisible;
        private List<Action> _listActions;

        /// <summary>
        /// blockPosition true stops automatic GPS acquisition from starting; the editing
        /// constructor passes true and the new-object constructor passes false.
        /// </summary>
        public MainPage(bool blockPosition = false)
        {
            try
            {
                InitializeComponent();
                // Cleared before CheckPermissions runs so that call does not wait.
                // CheckPermissions is not awaited, so the permission prompts run alongside the
                // rest of this constructor.
                _isGettingPosition = false;
                CheckPermissions();

                badgePhoto.SetColor("#008000", "#fff");
                badgeVideo.SetColor("#008000", "#fff");
                badgeAudio.SetColor("#008000", "#fff");

                imagePrevPage.Source = ImageSource.FromResource("EltaNia.Images.arrow-left.png");
                imageNextPage.Source = ImageSource.FromResource("EltaNia.Images.arrow-right.png");
                imagePin.Source = ImageSource.FromResource("EltaNia.Images.pin.png");
                imagePhoto.Source = ImageSource.FromResource("EltaNia.Images.photo.png");
                imageVideo.Source = ImageSource.FromResource("EltaNia.Images.video_white.png");
                imageAudio.Source = ImageSource.FromResource("EltaNia.Images.audio.png");
                imageEdit.Source = ImageSource.FromResource("EltaNia.Images.edit_white.png");
                imageLock.Source = ImageSource.FromResource("EltaNia.Images.lock_white.png");
                imageUndo.Source = ImageSource.FromResource("EltaNia.Images.undo.png");

                // JsonConvert throws on a null configuration string, and an invalid icon URL makes
                // new Uri throw; either ends the constructor in the catch below with the remaining
                // setup skipped.
                AppConfiguration conf = JsonConvert.DeserializeObject<AppConfiguration>(Session.AppWithValues.App.Configuration);

                // A configured icon URL wins; only the embedded fallback icon gets the fixed
                // height of 25, while a remote icon keeps the layout's own size.
                if (!string.IsNullOrEmpty(conf.UrlIconSave))
                {
                    imageSave.Source = ImageSource.FromUri(new Uri(conf.UrlIconSave));
                }
                else
                {
                    imageSave.Source = ImageSource.FromResource("EltaNia.Images.save.png");
                    imageSave.HeightRequest = 25;
                }

                if (!string.IsNullOrEmpty(conf.UrlIconClose))
                {
                    imageCancel.Source = ImageSource.FromUri(new Uri(conf.UrlIconClose));
                }
                else
                {
                    imageCancel.Source = ImageSource.FromResource("EltaNia.Images.cancel.png");
                    imageCancel.HeightRequest = 25;
                }

                currentObject = new ObjectDetail();
                // The pin and the save work on the session's positions.
                currentObject.Object.Position = Session.ListPosition;
                // The views receive their badges and this page so they can update the counters
                // shown on the toolbar.
                PhotoSlider = new SliderPhotoView(false, badgePhoto, this);
                VideoSlider = new SliderVideoView(false, badgeVideo, this);
                audioView = new AudioView(badgeAudio, this);

                ListRegexChecker = new List<RegexChecker>();
                ListComponents = new List<ComponentObject>();
                ListPlus1N = new List<View>();
                ListNoElement1N = new List<View>();
                ListInvertVisible = new List<View>();

                copyPages = new PageList();
                recorder = new AudioRecorderService
                {
                    StopRecordingOnSilence = false,
                    StopRecordingAfterTimeout = false
                };

                // Hands testLayout to the shared ObjectCreater instance; since Instance is shared,
                // the page built last replaces any earlier layout.
                ObjectCreater.Instance.StackContentApp = testLayout;
                // Defaults to new-object mode, with save shown and edit hidden; the editing
                // constructor reverses both.
                imageEdit.IsVisible = false;
                stackSave.IsVisible = true;

                if (Session.AppWithValues.App.PhotoEnabled)
                {
                    gridPhoto.IsVisible = true;
                    isPhotoOpened = false;
                }

                if (Session.AppWithValues.App.VideoEnabled)
                {
                    gridVideo.IsVisible = true;
                    isVideoOpened = false;
                }

                // Manual mode only shows the pin grid for the user to set the position; automatic
                // acquisition starts only when position is enabled, manual mode is off and the
                // caller did not block it.
                if (Session.AppWithValues.App.PositionEnabled && Session.AppWithValues.App.ManualPosition)
                {
                    gridPosition.IsVisible = true;
                }
                else if (Session.AppWithValues.App.PositionEnabled && !Session.AppWithValues.App.ManualPosition && !blockPosition)
                {
                    // Any STOP_TIMER_GPS message marks the position as taken, which ends both the
                    // first attempt's follow-up and the retry timer below.
                    MessagingCenter.Subscribe<object>(this, NotificationHelper.STOP_TIMER_GPS, (sender) =>
                    {
                        _hasTakedPosition = true;
                    });
                    // The first attempt runs off the UI thread. If it yields no fix, a timer
                    // retries every two minutes until _hasTakedPosition becomes true.
                    Task.Run(async () =>
                    {
                        await TakePosition();

                        if (!_hasTakedPosition)
                        {
                            Device.StartTimer(TimeSpan.FromMinutes(2), () =>
                            {
                                if (_hasTakedPosition)
                                    return false;

                                Task.Run(async () =>
                                {
                                    await TakePosition();
                                });
                                // The attempt launched above is not awaited, so this usually
                                // returns the flag as it was before that attempt; after a success
                                // at one tick, the next tick sees true and the timer stops by
                                // returning false.
                                return !_hasTakedPosition;
                            });
                        }
                    });
                }

                if (Session.AppWithValues.App.AudioEnabled)
                {
                    gridAudio.IsVisible = true;
                    isAudioOpened = false;
                    audioView = new AudioView(badgeAudio, this);
                }
            }
            catch (Exception ex)
            {
                // Session.User may be null, so an empty UserClient supplies the username for the
                // log entry; the same pattern is used in every catch of this page.
                Logger.INSTANCE.SendLog(
                    new Log(
                        DateTime.Now,
                        "MainPage",
                        "MainPage",
                        "",
                        ex.ToString(),
                        "",
                        (Session.User ?? new UserClient()).Username,
                        Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Set to true by a successful TakePosition or by the STOP_TIMER_GPS message; it gates both
        /// further attempts and the retry timer.
        /// </summary>
        private bool _hasTakedPosition;
        private int _editRun;
        /// <summary>
        /// Busy flag around CheckPermissions, set while a call is running and cleared in its
        /// finally block.
        /// </summary>
        private bool _isGettingPosition;

        /// <summary>
        /// Chains with blockPosition true, so editing never starts automatic GPS acquisition. The
        /// saved object's JSON becomes Session.Pages before the copies are taken, and
        /// Session.ListPosition is pointed at the object's own positions.
        /// </summary>
        public MainPage(ObjectDetail obj, ListObjectSaved listObjectSaved, List<Action> listActions) : this(true)
        {
            try
            {
                IsEditing = true;

                this.listObjectSavedPage = listObjectSaved;

                currentObject = obj;
                _listActions = listActions;
                Session.Pages = JsonConvert.DeserializeObject<PageList>(obj.Object.JsonApp);

                copyObjectDetail = new ObjectDetail(obj);
                copyPages = new PageList(Session.Pages);

                // Assigns the object's position list itself, so later position updates made
                // through Session.ListPosition land in this object.
                Session.ListPosition = obj.Object.Position;

                // Visible only when position is enabled and either IsGPSVisible is set or the user
                // type is ADMIN or SYSTEM ADMIN; a missing user or type counts as USER. Example:
                // PositionEnabled true, IsGPSVisible false, UserType null gives USER, so the grid
                // stays hidden.
                gridPosition.IsVisible = Session.AppWithValues.App.PositionEnabled && ((Session.AppWithValues.App.IsGPSVisible || ((Session.User ?? new UserClient()).UserType ?? "USER").Equals("ADMIN") || ((Session.User ?? new UserClient()).UserType ?? "USER").Equals("SYSTEM ADMIN")));
                imageEdit.IsVisible = true;
                stackSave.IsVisible = false;

                // The views are null if the first constructor failed before creating them, which
                // is why each assignment is guarded.
                if (audioView != null)
                {
                    audioView.CurrentObject = currentObject;
                }

                if (VideoSlider != null)
                {
                    VideoSlider.CurrentObject = currentObject;
                }

                if (PhotoSlider != null)
                {
                    PhotoSlider.CurrentObject = currentObject;
                }

                if (!string.IsNullOrEmpty(obj.StateDescription))
                {
                    stackState.IsVisible = true;
                    labelState.Text = obj.StateDescription;
                }

                indexPages = 0;

                // Indexing Objects[0] throws when the saved JSON has no pages; the catch below
                // logs it and the attachments are then not loaded.
                ViewLayout(Session.Pages.Objects[indexPages]);

                // LoadPhoto is async void, so the constructor continues once it reaches its first
                // await rather than waiting for every photo.
                LoadPhoto();
                LoadVideo();
                LoadAudio();

                // A read-only object hides both the edit and the save controls and shows the lock.
                // Otherwise OpenEditing enters edit mode at once through the same handler the edit
                // button uses, with null arguments.
                if (!obj.CanModify)
                {
                    imageEdit.IsVisible = false;
                    stackSave.IsVisible = false;

                    imageLock.IsVisible = true;
                }
                else
                {
                    if (Session.AppWithValues.App.OpenEditing)
                    {
                        OnEditTapped(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(
                    new Log(
                        DateTime.Now,
                        "MainPage",
                        "MainPage(ObjectDetail obj, ListObjectSaved listObjectSaved)",
                        "",
                        ex.ToString(),
                        "",
                        (Session.User ?? new UserClient()).Username,
                        Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Chains with blockPosition false, so automatic GPS acquisition may start for a new object
        /// when the app settings allow it.
        /// </summary>
        public MainPage(string json, ListObjectSaved listObjectSaved) : this(false)
        {
            try
            {
                IsEditing = false;

                this.listObjectSavedPage = listObjectSaved;

                currentJson = json;

                // The phone layout is used on phones and the tablet layout on every other idiom.
                if (Device.Idiom == TargetIdiom.Phone)
                    Session.Pages = new PageList(Session.AppContent.AppSmartphone);
                else
                    Session.Pages = new PageList(Session.AppContent.AppTablet);

                // Must run before ViewLayout, so that the columns already hold their component
                // objects when the page is drawn.
                AddControlsInApp();
                imageEdit.IsVisible = false;
                stackSave.IsVisible = true;

                // FirstOrDefault passes null to ViewLayout when there are no pages, where the
                // editing constructor would throw instead. indexPages is shared, so it is reset.
                indexPages = 0;
                ViewLayout(Session.Pages.Objects.FirstOrDefault());
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(
                    new Log(
                        DateTime.Now,
                        "MainPage",
                        "MainPage(string json, ListObjectSaved listObjectSaved)",
                        "",
                        ex.ToString(),
                        "",
                        (Session.User ?? new UserClient()).Username,
                        Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Waits for a running call by polling every 3 s and gives up once more than 10 s have
        /// passed: checks fall at about 3, 6, 9 and 12 s, so the wait ends after at most four
        /// delays. A denied storage, camera or microphone permission only shows a toast and still
        /// yields true; false comes only from the location checks or an exception.
        /// </summary>
        private async Task<bool> CheckPermissions()
        {
            try
            {
                if (_isGettingPosition)
                {
                    var dtStart = DateTime.Now;
                    while (_isGettingPosition)
                    {
                        await Task.Delay(3000);

                        if (DateTime.Now > dtStart.AddSeconds(10))
                            break;
                    }
                }

                _isGettingPosition = true;

                #region StoragePermission
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.StoragePermission>();

                if (storageStatus != PermissionStatus.Granted)
                {
                    storageStatus = await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.StoragePermission>();
                    if (storageStatus != PermissionStatus.Granted)
                    {
                        // Toasts are marshalled to the main thread because this method can run on
                        // a background thread when called from TakePosition.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            DependencyService.Get<IGetToast>().GetToast("È necessaria l'autorizzazione alla memoria del dispositivo.", "", true);
                        });
                    }
                }
                #endregion

                if (Session.AppWithValues.App.PhotoEnabled)
                {
                    #region CameraPermission
                    var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.CameraPermission>();

                    if (cameraStatus != PermissionStatus.Granted)
                    {
                        cameraStatus = await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.CameraPermission>();
                        if (cameraStatus != PermissionStatus.Granted)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IGetToast>().GetToast("È necessaria l'autorizzazione alla fotocamera per scattare le foto.", "", true);
                            });
                        }
                    }

                    #endregion
                }

                if (Session.AppWithValues.App.AudioEnabled)
                {
                    #region MicPermission
                    var microphoneStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.MicrophonePermission>();

                    if (microphoneStatus != PermissionStatus.Granted)
                    {
                        microphoneStatus = await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.MicrophonePermission>();
                        if (microphoneStatus != PermissionStatus.Granted)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IGetToast>().GetToast("È necessario abilitare il permesso del microfono per registrare i file vocali.", "", true);
                            });
                        }
                    }

                    #endregion
                }

                if (Session.AppWithValues.App.PositionEnabled)
                {
                    #region GpsPermission
                    // The three location permissions are checked in order: always, general, then
                    // when in use. The first one still denied after a request, or with geolocation
                    // unavailable or disabled, returns false without checking the rest.
                    // Geolocation state is tested only when a request was needed.
                    var locationStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.LocationAlwaysPermission>();

                    if (locationStatus != PermissionStatus.Granted)
                    {
                        locationStatus = await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.LocationAlwaysPermission>();
                        if (locationStatus != PermissionStatus.Granted || !CrossGeolocator.Current.IsGeolocationAvailable || !CrossGeolocator.Current.IsGeolocationEnabled)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IGetToast>().GetToast("Abilita la posizione del dispositivo.", "", true);
                            });

                            return false;
                        }
                    }

                    locationStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.LocationPermission>();
                    if (locationStatus != PermissionStatus.Granted)
                    {
                        locationStatus = await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.LocationPermission>();
                        if (locationStatus != PermissionStatus.Granted || !CrossGeolocator.Current.IsGeolocationAvailable || !CrossGeolocator.Current.IsGeolocationEnabled)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IGetToast>().GetToast("Abilita la posizione del dispositivo.", "", true);
                            });

                            return false;
                        }
                    }

                    locationStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.LocationWhenInUsePermission>();
                    if (locationStatus != PermissionStatus.Granted)
                    {
                        locationStatus = await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.LocationWhenInUsePermission>();
                        if (locationStatus != PermissionStatus.Granted || !CrossGeolocator.Current.IsGeolocationAvailable || !CrossGeolocator.Current.IsGeolocationEnabled)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                DependencyService.Get<IGetToast>().GetToast("Abilita la posizione del dispositivo.", "", true);
                            });

                            return false;
                        }
                    }

                    #endregion
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(
                    new Log(
                        DateTime.Now,
                        "MainPage",
                        "CheckPermission",
                        "",
                        ex.ToString(),
                        "",
                        (Session.User ?? new UserClient()).Username,
                        Session.DeviceInfo, string.Empty));
                return false;
            }
            finally
            {
                _isGettingPosition = false;
            }
        }

        /// <summary>
        /// Permissions are checked first, then an existing fix skips the call.
        /// Session.GetCurrentPosition receives Session.ListPosition, and its boolean result becomes
        /// _hasTakedPosition, which drives the retry timer in the first constructor.
        /// </summary>
        private async Task TakePosition()
        {
            try
            {
                if (!await CheckPermissions())
                    return;

                if (_hasTakedPosition)
                    return;

                _hasTakedPosition = await Session.GetCurrentPosition(Session.ListPosition);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(
                    new Log(
                        DateTime.Now,
                        "MainPage",
                        "TakePosition",
                        "",
                        ex.ToString(),
                        "",
                        (Session.User ?? new UserClient()).Username,
                        Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Walks every page, section and row and resolves each of the four columns' referenced
        /// component ids through Session.GetControlFromId, appending one BaseUIObject per id.
        /// Example: Column2 ids [5, 7] append two objects to Column2.Objects. Nothing is cleared
        /// first, so a second run appends the same components again.
        /// </summary>
        private void AddControlsInApp()
        {
            try
            {
                foreach (SectionUIList sectionList in Session.Pages.Objects)
                {
                    foreach (SectionUIDefinition section in sectionList.Objects)
                    {
                        foreach (RowUI row in section.Objects)
                        {
                            foreach (long idComp in row.Column1.ListReferencedComponent)
                            {
                                BaseUIObject baseObj = new BaseUIObject(Session.GetControlFromId(idComp));
                                // Column is set to 0 for the wrapped objects in all four columns
                                // alike.
                                baseObj.Column = 0;
                                row.Column1.Objects.Add(baseObj);
                            }

                            foreach (long idComp in row.Column2.ListReferencedComponent)
                            {
                                BaseUIObject baseObj = new BaseUIObject(Session.GetControlFromId(idComp));
                                baseObj.Column = 0;
                                row.Column2.Objects.Add(baseObj);
                            }

                            foreach (long idComp in row.Column3.ListReferencedComponent)
                            {
                                BaseUIObject baseObj = new BaseUIObject(Session.GetControlFromId(idComp));
                                baseObj.Column = 0;
                                row.Column3.Objects.Add(baseObj);
                            }

                            foreach (long idComp in row.Column4.ListReferencedComponent)
                            {
                                BaseUIObject baseObj = new BaseUIObject(Session.GetControlFromId(idComp));
                                baseObj.Column = 0;
                                row.Column4.Objects.Add(baseObj);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(
                    new Log(
                        DateTime.Now,
                        "MainPage",
                        "AddControlsInApp",
                        "",
                        ex.ToString(),
                        "",
                        (Session.User ?? new UserClient()).Username,
                        Session.DeviceInfo, string.Empty));
            }
        }

        #region Photo
        /// <summary>
        /// Rebuilds the photo slider from currentObject. Each image goes into ListPhoto; an image
        /// not yet online is also reopened as a stream and queued in ListPhotoToAdd. The slider is
        /// then redrawn, its buttons are hidden for a read-only object, and the badge is updated.
        /// </summary>
        private async void LoadPhoto()
        {
            try
            {
                PhotoSlider.ClearList();
                // Assigning the object's list reuses the same instance, so pending updates made
                // through the slider also appear in currentObject.ListPhotoToUpdate; only a null
                // list gets a fresh one.
                PhotoSlider.ListPhotoToUpdate = currentObject.ListPhotoToUpdate == null ? new List<FileDescription>() : currentObject.ListPhotoToUpdate;

                foreach (UriObject uri in currentObject.ListImages)
                {
                    bool isRemote = !new Uri(uri.Uri).IsFile;
                    PhotoSlider.ListPhoto.Add(new PhotoVideo(uri.Uri, isRemote, uri.Description, uri.IsOnline));

                    if (!uri.IsOnline)
                    {
                        Stream stream = await Session.GetStream(uri.Uri);
                        PhotoSlider.ListPhotoToAdd.Add(new PhotoVideoToSend(stream, uri.Uri, uri.Description));
                    }
                }

                PhotoSlider.UpdateImages();

                if (!currentObject.CanModify)
                    PhotoSlider.HideButtons();

                // The badge counts every image, online or not. Example: three images show "3";
                // none clears the text and hides the badge.
                if (currentObject.ListImages.Count > 0)
                {
                    badgePhoto.SetText(currentObject.ListImages.Count.ToString());
                    badgePhoto.ShowComponent();
                }
                else
                {
                    badgePhoto.SetText(string.Empty);
                    badgePhoto.HideComponent();
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(
                    new Log(
                        DateTime.Now,
                        "MainPage",
                        "LoadPhoto",
                        "",
                        ex.ToString(),
                        "",
                        (Session.User ?? new UserClient()).Username,
                        Session.DeviceInfo, string.Empty));
            }
        }
        #endregion
    }
}
