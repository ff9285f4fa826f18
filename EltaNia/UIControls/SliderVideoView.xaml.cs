/*
 * Shows a popup listing video clips where the user can record a clip with the camera, pick one
 * from the gallery, play an entry or delete it. A recorded or picked clip is converted on Android,
 * or copied elsewhere, to a new timestamped path. AddVideoToGrid then opens that file and appends
 * it both to ListVideo, which UpdateVideo binds to the collection view, and to ListVideoToAdd.
 * UpdateVideo and RefreshCounter keep the visible list, the empty-state label and the optional
 * Badge count in step with ListVideo. MessagingCenter messages trigger refreshes from outside and
 * remove both subscriptions. Every method except IndicatorBehavior catches its own exceptions and
 * sends them to Logger instead of letting them propagate.
 */
using EltaNia.CustomRenderer;
using EltaNia.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EltaNia.Model;
using EltaNia.Pages;
using EltaNia.Popup;
using EltaNia.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using CalbeVo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Internals.ResourceLoader;
using System.IO;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Newtonsoft.Json;

namespace EltaNia.UIControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SliderVideoView : PopupPage
    {
        /// <summary>
        /// Optional counter; RefreshCounter writes the clip count into it and shows it, or clears
        /// and hides it when the list is empty. When it is null, no counter is updated.
        /// </summary>
        public Badge Badge { get; set; }

        /// <summary>
        /// Every clip shown in the grid. UpdateVideo binds collectionVideo straight to this list,
        /// and DeleteVideo and OnPlayTapped find entries by their Image path.
        /// </summary>
        public List<PhotoVideo> ListVideo { get; set; }

        /// <summary>
        /// Clips added on this page. Each one's FilePath equals the Image of its twin in ListVideo,
        /// and that shared path is how DeleteVideo and OnPlayTapped pair them.
        /// </summary>
        public List<PhotoVideoToSend> ListVideoToAdd { get; set; }

        public ObjectDetail CurrentObject { get; set; }

        public List<FileDescription> ListVideoToUpdate { get; set; }

        /// <summary>
        /// Last item tapped for play or delete. Every UpdateVideo call resets it to null.
        /// </summary>
        private PhotoVideo _currentVideo;

        /// <summary>
        /// Host page. ShowPanel, HidePanel, OnCloseTapped and the capture handlers check it for
        /// null before use.
        /// </summary>
        public MainPage mainPage = null;

        

        /// <summary>
        /// readOnly hides the add area and disables both buttons. badge and main are stored for
        /// RefreshCounter and the host calls.
        /// </summary>
        public SliderVideoView(bool readOnly = false, Badge badge = null, MainPage main = null)
        {            
            try
            {
                InitializeComponent();

                Badge = badge;
       
                mainPage = main;
                
                // The list stays hidden until UpdateVideo finds at least one clip.
                stackListVideo.IsVisible = false;
           
                labelAddVideo.Text = "Aggiungi video dalla fotocamera";    
                // The images are loaded as embedded resources by manifest name, so each string
                // must match a resource path in the assembly exactly.
                buttonLoadVideo.Source = ImageSource.FromResource("EltaNia.Images.video_gallery.png");
                buttonAddVideo.Source = ImageSource.FromResource("EltaNia.Images.video.png");
                videoClose.Source = ImageSource.FromResource("EltaNia.Images.minimize.png");
                // The lists start empty rather than null, so the Count checks in UpdateVideo and
                // RefreshCounter can run before any clip is added.
                ListVideo = new List<PhotoVideo>();
                ListVideoToAdd = new List<PhotoVideoToSend>();
                ListVideoToUpdate = new List<FileDescription>();

                // ShowPanel later sets IsEnabled from the host's state without looking at
                // readOnly, so it can turn the buttons back on; stackAddVideo stays hidden either
                // way.
                if (readOnly)
                {
                    stackAddVideo.IsVisible = false;
                    buttonAddVideo.IsEnabled = false;
                    buttonLoadVideo.IsEnabled = false;                    
                }

                // Because the sender and argument types are object, a REFRESH_GRID_IMAGE message
                // from any sender reaches this handler. The handler only rebinds the current
                // ListVideo and adds nothing to it.
                MessagingCenter.Subscribe<object, object>(this, NotificationHelper.REFRESH_GRID_IMAGE, (args, e) =>
                {
                    try
                    {
                        UpdateVideo();
                    }
                    catch(Exception ex)
                    {
                        Logger.INSTANCE.SendLog(new Log(
                           DateTime.Now, GetType().Name, "SliderVideoView(bool readOnly = false, bool blockDelete = false, " +
                           "bool isReportVisita = false, Badge badge = null) Subscribe REFRESH_GRID_IMAGE", string.Empty, ex.ToString(),
                           string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
                       );
                    }                                      
                });

                // UNSUBSCRIBE_ALL removes both subscriptions, this one included. After it arrives,
                // refresh messages no longer reach this page.
                MessagingCenter.Subscribe<object, object>(this, NotificationHelper.UNSUBSCRIBE_ALL, (args, e) =>
                {
                    MessagingCenter.Unsubscribe<object, object>(this, NotificationHelper.REFRESH_GRID_IMAGE);
                    MessagingCenter.Unsubscribe<object, object>(this, NotificationHelper.UNSUBSCRIBE_ALL);
                });
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(
                     DateTime.Now, GetType().Name, "SliderVideoView(bool readOnly = false, bool blockDelete = false, " +
                     "bool isReportVisita = false, Badge badge = null)", string.Empty, e.ToString(),
                     string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
                 );                
            }           
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the buttons are disabled when there is no host, or
        /// when the host is editing with components disabled. For example, IsEditing true and
        /// IsComponentsEnabled false disables them, while IsEditing false enables them whatever
        /// IsComponentsEnabled is.
        /// </summary>
        public void ShowPanel()
        {
            try
            {
                if (mainPage == null || mainPage.IsEditing && !mainPage.IsComponentsEnabled)
                {
                    buttonLoadVideo.IsEnabled = false;
                    buttonAddVideo.IsEnabled = false;                    
                }
                else
                {
                    buttonLoadVideo.IsEnabled = true;
                    buttonAddVideo.IsEnabled = true;
                }
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "ShowPanel", string.Empty, e.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );                
            }
        }

        /// <summary>
        /// Tells the host first, then pops the topmost popup from the Rg.Plugins.Popup stack. Being
        /// async void, a failure in the pop surfaces only in the catch below.
        /// </summary>
        public async void HidePanel()
        {
            try
            {
                if (mainPage != null)
                {
                    mainPage.HidePanel();
                }

                await Navigation.PopPopupAsync();
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "HidePanel", string.Empty, e.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );                
            }
        }

        /// <summary>
        /// Only new list instances are assigned here. collectionVideo keeps showing the old
        /// ListVideo and the Badge keeps its count until UpdateVideo or RefreshCounter runs.
        /// </summary>
        public void ClearList()
        {
            try
            {
                ListVideo = new List<PhotoVideo>();
                ListVideoToAdd = new List<PhotoVideoToSend>();
                ListVideoToUpdate = new List<FileDescription>();
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "ClearList", string.Empty, e.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );                
            }
        }

        /// <summary>
        /// The same open stream object is passed to both new entries, and the path serves as both
        /// FilePath and Image, the key later matched on. If File.OpenRead throws, for example on a
        /// missing file, neither list changes and the error is logged.
        /// </summary>
        private void AddVideoToGrid(string file)
        {
            try
            {                
                var fileStream = File.OpenRead(file);
                ListVideoToAdd.Add(new PhotoVideoToSend(fileStream, file, string.Empty));
                ListVideo.Add(new PhotoVideo(file, false, string.Empty, false, fileStream));
                UpdateVideo();               
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "AddVideoToGrid(string file)", string.Empty, e.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );               
            }
        }

        /// <summary>
        /// Besides rebinding, this clears _currentVideo, and its finally block always calls
        /// RefreshCounter, even when binding throws.
        /// </summary>
        public void UpdateVideo(RelativeLayout view = null)
        {
            try
            {
                _currentVideo = null;

                if (ListVideo.Count > 0)
                {
                    labelAddVideo.IsVisible = false;
                    stackListVideo.IsVisible = true;
                    // ListVideo is a plain List that raises no change events, and setting the same
                    // instance again may not make the view reload. Clearing ItemsSource to null
                    // first forces the collection view to read the list again.
                    collectionVideo.ItemsSource = null;
                    collectionVideo.ItemsSource = ListVideo;                  
                }
                else
                {
                    stackListVideo.IsVisible = false;
                    labelAddVideo.IsVisible = true;
                }
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "UpdateImages(RelativeLayout view = null)", string.Empty, e.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );                
            }
            finally
            {
                RefreshCounter();
            }
        }

        /// <summary>
        /// Example: with three clips the Badge reads "3" and is shown; with none its text is
        /// emptied and it is hidden.
        /// </summary>
        public void RefreshCounter()
        {
            try
            {
                if (ListVideo.Count > 0)
                {
                    labelAddVideo.IsVisible = false;
                }
                else
                {
                    labelAddVideo.IsVisible = true;
                }

                if (Badge != null)
                {
                    if (ListVideo.Count > 0)
                    {
                        Badge.SetText(ListVideo.Count.ToString());
                        Badge.ShowComponent();
                    }
                    else
                    {
                        Badge.SetText(string.Empty);
                        Badge.HideComponent();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "RefreshCounter", string.Empty, e.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );                
            }
        }

        public void HideButtons()
        {
            try
            {
                // Only the add area is hidden; the buttons' IsEnabled is left as it is.
                stackAddVideo.IsVisible = false;                
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "HideButtons", string.Empty, e.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );                
            }
        }

        /// <summary>
        /// The tap's parameter must be a ZoomImage. Anything else turns into null through the as
        /// casts, and the resulting exception is logged.
        /// </summary>
        private void DoubleTappedZoom_Tapped(object sender, EventArgs e)
        {
            try
            {
                ((e as TappedEventArgs).Parameter as ZoomImage).OpenPopup();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "DoubleTappedZoom_Tapped", string.Empty, ex.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );                
            }
        }

        /// <summary>
        /// Storage is checked first, then the camera, and each is requested only when not already
        /// granted. The camera is checked even after storage fails, so the user can see both
        /// toasts.
        /// </summary>
        private async Task<bool> CheckPermissions()
        {
            try
            {
                bool checkSucceed = true;

                if (await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>() !=
                    Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>() !=
                        Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        DependencyService.Get<IGetToast>().GetToast("È necessaria l'autorizzazione alla memoria del dispositivo.", "", true);
                        checkSucceed = false;
                    }
                }

                if (await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>() !=
                    Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>() !=
                        Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        DependencyService.Get<IGetToast>().GetToast("È necessaria l'autorizzazione alla fotocamera per scattare le foto.", "", true);
                        checkSucceed = false;
                    }

                }

                // True only when both permissions end up granted. Example: storage already granted
                // and camera refused at the prompt gives one toast and false.
                return checkSucceed;

            }
            catch(Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "CheckPermissions", string.Empty, e.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );

                // Any exception while checking counts as a refusal.
                return false;
            }          

        }

        /// <summary>
        /// The configuration is read on the calling thread, while the capture itself runs in a
        /// lambda queued to the main thread. A deserialization error is caught by the outer catch,
        /// and nothing gets queued.
        /// </summary>
        public void OnAddVideoTapped(object o, EventArgs e)
        {
            AppConfiguration conf = null;
            
            try
            {
                conf = JsonConvert.DeserializeObject<AppConfiguration>(Session.AppWithValues.App.Configuration);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // Both buttons are disabled while the flow runs, so a second capture or
                        // pick cannot start alongside this one.
                        buttonAddVideo.IsEnabled = false;
                        buttonLoadVideo.IsEnabled = false;
                    
                        if (! await CheckPermissions())
                        {
                            buttonAddVideo.IsEnabled = true;
                            buttonLoadVideo.IsEnabled = true;
                        
                            return;
                        }

                        // The media plugin must be initialized before its availability flags below
                        // are read.
                        await CrossMedia.Current.Initialize();

                        // All four capabilities are required, the gallery pick included, before
                        // recording is allowed. Returning here still re-enables the buttons
                        // through the finally block.
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported ||
                            !CrossMedia.Current.IsTakeVideoSupported || !CrossMedia.Current.IsPickVideoSupported)
                        {                                                
                            DependencyService.Get<IGetToast>().GetToast("Errore durante il caricamento della fotocamera", "", false);
                        
                            return;
                        }

                        // The capture is named to the second, for example yyyyMMdd_HHmmss.mp4.
                        var filename = DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".mp4";

                        // CompressionQuality takes the configured ImageCompressionRate only when
                        // it is above zero, otherwise 75. A rate of 60 gives 60, while 0 or a null
                        // configuration gives 75. SaveToAlbum also places the clip in the device
                        // album.
                        var file = await CrossMedia.Current.TakeVideoAsync(new StoreVideoOptions
                        {
                            Directory = "TorvaVio",
                            DefaultCamera = CameraDevice.Rear,
                            Name = filename,
                            CompressionQuality = conf != null && conf.ImageCompressionRate > 0 ? conf.ImageCompressionRate : 75,
                            SaveToAlbum = true,
                            Quality = VideoQuality.Medium,
                            DesiredLength = TimeSpan.FromSeconds(30)
                        });

                        // TakeVideoAsync returns null when the user cancels recording; nothing is
                        // added then.
                        if (file == null)
                        {
                            buttonAddVideo.IsEnabled = true;
                            buttonLoadVideo.IsEnabled = true;

                            return;
                        }
                    
                        // The indicator runs only once a clip exists, covering the conversion and
                        // the file work below.
                        indicator.IsVisible = true;
                        indicator.IsRunning = true;

                        // The target is a new name, seventeen digits of time (to the millisecond) plus
                        // an underscore and ".mp4", in the same folder as the recorded clip. The
                        // capture is named to the second, so even a clip shorter than a second is left
                        // separate from the converted one.
                        var newfile = Path.GetDirectoryName(file.Path) + "/"  + DateTime.Now.ToString("yyyyMMdd_HHmmssfff") + ".mp4";

                        // On Android the platform IVideoConverter service writes newfile; other
                        // platforms copy the clip byte for byte. Either way the rest of the flow
                        // uses newfile only.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await DependencyService.Get<IVideoConverter>().Convert(file.Path, newfile);
                        }
                        else
                        {
                            File.Copy(file.Path, newfile);
                        }

                        // The raw capture is deleted, so only the converted file remains in that
                        // folder and is added to the lists.
                        if (File.Exists(file.Path))
                        {
                            File.Delete(file.Path);
                        }

                        // Marks the host record as modified before the clip appears in the grid.
                        mainPage?.SetLabelModifiedVisiblity(true);
                        AddVideoToGrid(newfile);

                        indicator.IsVisible = false;
                        indicator.IsRunning = false;

                        buttonAddVideo.IsEnabled = true;
                        buttonLoadVideo.IsEnabled = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.INSTANCE.SendLog(new Log(
                           DateTime.Now, GetType().Name, "OnAddVideoTapped(object o, EventArgs e)", string.Empty, ex.ToString(),
                           string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
                       );
                    }
                    finally
                    {
                        // The indicator stops and the buttons come back on every way out, a failure
                        // and a missing camera included.
                        IndicatorBehavior(false);
                        buttonAddVideo.IsEnabled = true;
                        buttonLoadVideo.IsEnabled = true;
                    }
                });

            }
            catch (Exception ex)
            {
                // This catch covers only deserialization and queuing, not the work inside the
                // lambda.
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "OnAddVideoTapped(object o, EventArgs e)", string.Empty, ex.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );

                buttonAddVideo.IsEnabled = true;
                buttonLoadVideo.IsEnabled = true;
            }
            finally
            {
                // This finally runs right after the lambda is queued and does not wait for it to
                // finish.
                buttonAddVideo.IsEnabled = true;
                buttonLoadVideo.IsEnabled = true;
            }
        }       

        /// <summary>
        /// With the default argument true the indicator shows and spins; false hides and stops it.
        /// </summary>
        public void IndicatorBehavior(bool start = true)
        {
            indicator.IsVisible = start;
            indicator.IsRunning = start;
        }

        /// <summary>
        /// Follows the same flow as OnAddVideoTapped, but for a clip picked from the gallery. No
        /// capability check or spinner is involved, and the picked file is left in place after
        /// conversion.
        /// </summary>
        public void OnLoadVideoTapped(object o, EventArgs e)
        {
            try
            {
                // Unlike the capture flow, conf is not used afterwards; a deserialization error
                // still stops the pick before anything is queued.
                var conf = JsonConvert.DeserializeObject<AppConfiguration>(Session.AppWithValues.App.Configuration);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        buttonAddVideo.IsEnabled = false;
                        buttonLoadVideo.IsEnabled = false;

                        if (!await CheckPermissions())
                        {
                            buttonAddVideo.IsEnabled = true;
                            buttonLoadVideo.IsEnabled = true;
                        
                            return;
                        }

                        await CrossMedia.Current.Initialize();

                        // PickVideoAsync returns null when the user cancels the picker.
                        MediaFile file = await CrossMedia.Current.PickVideoAsync();

                        if (file == null)
                        {
                            buttonAddVideo.IsEnabled = true;
                            buttonLoadVideo.IsEnabled = true;

                            return;
                        }

                        // The target goes in the picked file's folder and, unlike the capture
                        // flow, is named to the second only.
                        var newfile = Path.GetDirectoryName(file.Path) + "/" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".mp4";

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await DependencyService.Get<IVideoConverter>().Convert(file.Path, newfile);
                        }
                        else
                        {
                            File.Copy(file.Path, newfile);
                        }

                        // The host record is marked modified before the clip is added.
                        mainPage?.SetLabelModifiedVisiblity(true);
                        AddVideoToGrid(newfile);

                        buttonAddVideo.IsEnabled = true;
                        buttonLoadVideo.IsEnabled = true;
                    }
                    catch (Exception ex)
                    {
                        Logger.INSTANCE.SendLog(new Log(
                           DateTime.Now, GetType().Name, "OnLoadVideoTapped", string.Empty, ex.ToString(),
                           string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
                       );
                    }
                    finally
                    {
                        // The buttons come back on every way out, a failure included.
                        buttonAddVideo.IsEnabled = true;
                        buttonLoadVideo.IsEnabled = true;
                    }
                });

            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "OnLoadVideoTapped", string.Empty, ex.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );

                buttonAddVideo.IsEnabled = true;
                buttonLoadVideo.IsEnabled = true;
            }
            finally
            {
                buttonAddVideo.IsEnabled = true;
                buttonLoadVideo.IsEnabled = true;
            }
        }

        /// <summary>
        /// Follows the same steps as HidePanel: the host is told first, then the topmost popup is
        /// popped.
        /// </summary>
        private async void OnCloseTapped(object sender, EventArgs e)
        {
            try
            {
                if(mainPage != null)
                {
                    mainPage.HidePanel();
                }

                await Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "OnCloseTapped", string.Empty, ex.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );
            }            
        }

        /// <summary>
        /// IsPopupOpen keeps a second confirmation from stacking on one already shown. This method
        /// sets it to true before each push and never sets it back.
        /// </summary>
        private async void OnStackIconTapped(object sender, EventArgs e)
        {
            try
            {
                if (mainPage.IsPopupOpen)
                {
                    return;
                }

                // Editing with components disabled on a record that can be modified leads to an
                // offer to turn editing on.
                if (mainPage.IsEditing && !mainPage.IsComponentsEnabled && MainPage.currentObject != null &&
                    MainPage.currentObject.CanModify)
                {
                    mainPage.IsPopupOpen = true;
                    await Navigation.PushPopupAsync(new ConfirmPopup("AbilityContent", "Attenzione!", "Al momento la modifica è disabilitata, vuoi abilitarla?", "Sì", "No", mainPage, false), true);

                    return;
                }

                // Editing a record that cannot be modified only shows a notice. In every other
                // state the tap does nothing.
                if (mainPage.IsEditing && MainPage.currentObject != null && !MainPage.currentObject.CanModify)
                {
                    mainPage.IsPopupOpen = true;
                    await Navigation.PushPopupAsync(new ConfirmPopup("CantModify", "Attenzione!", "Non è possibile modificare il record", "OK", mainPage),true);
                }

            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "OnStackIconTapped", string.Empty, ex.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );
            }
        }        

        /// <summary>
        /// The default argument disables both buttons; true enables them.
        /// </summary>
        public void EnableDisableComponent(bool enable = false)
        {
            try
            {
                buttonAddVideo.IsEnabled = enable;
                buttonLoadVideo.IsEnabled = enable;
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "EnableComponent", string.Empty, e.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );
            }
        }

        /// <summary>
        /// Entries are matched by Image path, and at most the first match is removed from each
        /// list. An entry missing from ListVideoToAdd is removed from ListVideo only, and a null
        /// argument changes nothing.
        /// </summary>
        public void DeleteVideo(PhotoVideo v)
        {
            try
            {
                if(v == null)
                {
                    return;
                }

                if (ListVideo.Any(x => x.Image.Equals(v.Image)))
                {
                    ListVideo.Remove(ListVideo.First(x => x.Image.Equals(v.Image)));
                }

                if (ListVideoToAdd.Any(x => x.FilePath.Equals(v.Image)))
                {
                    ListVideoToAdd.Remove(ListVideoToAdd.First(x => x.FilePath.Equals(v.Image)));
                }

                // Rebinding refreshes the grid and the Badge count after the removal.
                UpdateVideo();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "DeleteVideo", string.Empty, ex.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );
            }
        }

        /// <summary>
        /// Nothing is deleted here. The tapped clip is stored and passed, together with this page,
        /// to a confirmation popup.
        /// </summary>
        private async void OnDeleteTapped(object sender, EventArgs e)
        {
            try
            {
                _currentVideo = (e as TappedEventArgs).Parameter as PhotoVideo;

                if (_currentVideo == null) return;
                
                await Navigation.PushPopupAsync(new ConfirmPopup("DeleteVideo", "Attenzione!",
                    "Sei sicuro di voler eliminare il video?", "Sì",
                    "No", this, _currentVideo), true);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "OnDeleteVideoTapped", string.Empty, ex.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );               
            }
        }

        /// <summary>
        /// A clip added on this page is played from its existing ListVideoToAdd entry. Any other
        /// clip gets a new entry built from its own stream, path and description.
        /// </summary>
        private async void OnPlayTapped(object sender, EventArgs e)
        {
            try
            {
                _currentVideo = (e as TappedEventArgs).Parameter as PhotoVideo;

                if (_currentVideo == null) return;

                // The public setter can leave ListVideoToAdd null, so it is replaced with an empty
                // list before the lookup.
                ListVideoToAdd = ListVideoToAdd ?? new List<PhotoVideoToSend>();

                PhotoVideoToSend photoVideoToSend;

                if (ListVideoToAdd.Any(x => x.FilePath.Equals(_currentVideo.Image)))
                {
                    photoVideoToSend = ListVideoToAdd.FirstOrDefault(x => x.FilePath.Equals(_currentVideo.Image));
                }
                else
                {
                    photoVideoToSend = new PhotoVideoToSend(_currentVideo.Stream, _currentVideo.Image, _currentVideo.Description);
                }

                // IsOnline is passed to the player together with the entry.
                await Navigation.PushPopupAsync(new VideoPlayerPopup(photoVideoToSend, _currentVideo.IsOnline), true);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(
                   DateTime.Now, GetType().Name, "OnPlayVideoTapped", string.Empty, ex.ToString(),
                   string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty)
               );
            }                                         
        }
    }
}
