/*
 * Shows a set of photos in a carousel inside a popup, and lets the user add one from the camera or
 * the gallery, edit each photo's description and delete photos. Three lists hold the state.
 * ListPhoto feeds the carousel, ListPhotoToAdd keeps new photos with their open streams, and
 * ListPhotoToUpdate collects description edits for photos flagged IsFromAzure. Each change to
 * ListPhoto ends in UpdateImages, which rebinds the carousel and then, through RefreshCounter,
 * syncs the placeholder label and the optional badge. The optional host MainPage decides whether
 * inputs are enabled, is told when data changed, and is told to hide its panel when the popup
 * closes. Methods catch their own exceptions and send them to the logger instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using EltaNia.CustomRenderer;
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Pages;
using EltaNia.Popup;
using EltaNia.Services;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using PanCardView;
using PanCardView.EventArgs;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using CalbeVo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.UIControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SliderPhotoView : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Optional counter outside the popup; when null, RefreshCounter only toggles the
        /// placeholder label.
        /// </summary>
        public Badge Badge { get; set; }
        /// <summary>
        /// Items bound to the carousel; photos here are matched to the other lists by their Image
        /// path.
        /// </summary>
        public List<PhotoVideo> ListPhoto { get; set; }
        /// <summary>
        /// New photos not yet sent, each holding the stream opened from the media file; an entry
        /// pairs with a ListPhoto item through FilePath equal to Image.
        /// </summary>
        public List<PhotoVideoToSend> ListPhotoToAdd { get; set; }
        public ObjectDetail CurrentObject { get; set; }
        /// <summary>
        /// Description edits for photos flagged IsFromAzure, kept as one entry per filename.
        /// </summary>
        public List<FileDescription> ListPhotoToUpdate { get; set; }
        /// <summary>
        /// Host page; when null, ShowPanel disables the inputs and the close paths skip the host
        /// notification.
        /// </summary>
        public MainPage mainPage = null;
        /// <summary>
        /// Photo on screen, set by OnPhotoAppearing and reset to null by UpdateImages; description
        /// edits and deletion act on it.
        /// </summary>
        private PhotoVideo _currentPhoto = null;

        /// <summary>
        /// Metodo chiamato per la creazione del controllo.
        /// </summary>
        /// <param name="readOnly">Flag per rendere la griglia Read Only.</param>
        /// <param name="badge">Componente badge per la visualizzazione della count delle foto.</param>
        public SliderPhotoView(bool readOnly = false, Badge badge = null, MainPage main = null)
        {
            // A failure anywhere in construction, InitializeComponent included, is logged and the
            // page keeps whatever setup had completed.
            try
            {
                InitializeComponent();

                Badge = badge;
                mainPage = main;

                // The carousel stays hidden until UpdateImages finds at least one photo.
                stackCarousel.IsVisible = false;
                labelAddPhoto.Text = "Aggiungi foto dalla galleria o dalla fotocamera";
                entryDescription.Placeholder = "Descrizione";

                // Icons are read from resources embedded in the assembly, so the resource names
                // must match the embedded files exactly.
                buttonLoadPhoto.Source = ImageSource.FromResource("EltaNia.Images.gallery.png");
                buttonAddPhoto.Source = ImageSource.FromResource("EltaNia.Images.photo_blk.png");
                imageClose.Source = ImageSource.FromResource("EltaNia.Images.minimize.png");

                ListPhoto = new List<PhotoVideo>();
                ListPhotoToAdd = new List<PhotoVideoToSend>();
                ListPhotoToUpdate = new List<FileDescription>();

                // Read-only hides the add row and disables the inputs, but ShowPanel and
                // EnableDisableComponent set the same IsEnabled flags again, so a later call can
                // re-enable them.
                if (readOnly)
                {
                    stackAddPhoto.IsVisible = false;
                    buttonAddPhoto.IsEnabled = buttonLoadPhoto.IsEnabled = false;
                    entryDescription.IsEnabled = false;
                }

                // With a null source filter the refresh message is accepted from any sender, and
                // the handler simply rebinds the carousel from the current ListPhoto.
                MessagingCenter.Subscribe<object, object>(this, NotificationHelper.REFRESH_GRID_IMAGE, (args, e) =>
                {
                    try
                    {
                        UpdateImages();
                    }
                    catch (Exception exc)
                    {
                        Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "SliderPhotoView(bool readOnly = false, bool blockDelete = false, bool isReportVisita = false, Badge badge = null) Subscribe REFRESH_GRID_IMAGE", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                    }
                }, null);

                // This handler removes both subscriptions, its own included, so after
                // UNSUBSCRIBE_ALL the page refreshes only through direct calls.
                MessagingCenter.Subscribe<object, object>(this, NotificationHelper.UNSUBSCRIBE_ALL, (args, e) =>
                {
                    MessagingCenter.Unsubscribe<object, object>(this, NotificationHelper.REFRESH_GRID_IMAGE);
                    MessagingCenter.Unsubscribe<object, object>(this, NotificationHelper.UNSUBSCRIBE_ALL);
                }, null);
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "SliderPhotoView(bool readOnly = false, bool blockDelete = false, bool isReportVisita = false, Badge badge = null)", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Metodo per la visualizzazione del pannello delle immagini.
        /// </summary>
        public void ShowPanel()
        {
            try
            {
                // Inputs are enabled only with a host that is not in a locked edit: IsEditing true
                // with IsComponentsEnabled false disables them, while IsEditing false enables them
                // whatever IsComponentsEnabled is.
                if(mainPage == null || (mainPage.IsEditing && !mainPage.IsComponentsEnabled))
                {
                    buttonLoadPhoto.IsEnabled = buttonAddPhoto.IsEnabled = false;
                    entryDescription.IsEnabled = false;
                }
                else
                {
                    buttonLoadPhoto.IsEnabled = buttonAddPhoto.IsEnabled = true;
                    entryDescription.IsEnabled = true;
                }
            }
            catch(Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "ShowPanel", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Metodo per l'aascondimento del pannello delle foto.
        /// </summary>
        public async void HidePanel()
        {
            try
            {
                // The host is notified before the pop so it can update its own state first, then
                // the top popup is removed from the popup stack.
                if(mainPage != null)
                {
                    mainPage.HidePanel();
                }
                await Navigation.PopPopupAsync();
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "HidePanel", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Metodo per la pulizia delle immagini.
        /// </summary>
        public void ClearList()
        {
            try
            {
                // New list instances replace the old ones, so the carousel, which still holds the
                // previous list, and the badge keep their old content until UpdateImages runs.
                ListPhoto = new List<PhotoVideo>();
                ListPhotoToAdd = new List<PhotoVideoToSend>();
                ListPhotoToUpdate = new List<FileDescription>();
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "ClearList", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Metodo per l'aggiunta di un'immagine alla griglia.
        /// </summary>
        /// <param name="file">File dell'immagine da aggiungere.</param>
        private void AddImageToGrid(MediaFile file)
        {
            try
            {
                // Both lists get an entry with the same path and an empty description, which lets
                // description edits and deletion find the pending upload from the carousel item.
                ListPhotoToAdd.Add(new PhotoVideoToSend(file.GetStream(), file.Path, string.Empty));
                ListPhoto.Add(new PhotoVideo(file.Path, false, string.Empty, false, null));
                // Rebinding shows the new photo and updates the badge count.
                UpdateImages();
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "AddImageToGrid(Plugin.Media.Abstractions.MediaFile file)", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Metodo per l'aggiornamento delle immagini all'interno della griglia
        /// chiamato solo nel caso in cui viene inserita o eliminata una foto.
        /// </summary>
        public void UpdateImages(RelativeLayout view = null)
        {
            try
            {
                // The carousel reloads, so the previous selection no longer applies;
                // OnPhotoAppearing sets it again when a card shows.
                _currentPhoto = null;
                // Setting null first forces the bindable property to change even when ListPhoto is
                // the same instance as before, otherwise assigning an equal value would not
                // refresh the carousel.
                carousel.ItemsSource = null;
                carousel.ItemsSource = ListPhoto;

                // With no photos the carousel is hidden and the prompt to add photos is shown
                // instead.
                if (ListPhoto.Count > 0)
                {
                    labelAddPhoto.IsVisible = false;
                    stackCarousel.IsVisible = true;
                }
                else
                {
                    stackCarousel.IsVisible = false;
                    labelAddPhoto.IsVisible = true;
                }
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "UpdateImages(RelativeLayout view = null)", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // In finally so the label and badge are synced even if rebinding threw.
                RefreshCounter();
            }
        }

        /// <summary>
        /// Metodo per l'aggiornamento del contatore delle immagini.
        /// </summary>
        public void RefreshCounter()
        {
            try
            {
                // Repeats the label rule of UpdateImages because this method is also public and
                // may run on its own.
                if (ListPhoto.Count > 0)
                {
                    labelAddPhoto.IsVisible = false;
                }
                else
                {
                    labelAddPhoto.IsVisible = true;
                }

                // For example three photos set the badge to "3" and show it, while zero photos
                // clear its text and hide it.
                if (Badge != null)
                {
                    if (ListPhoto.Count > 0)
                    {
                        Badge.SetText(ListPhoto.Count.ToString());
                        Badge.ShowComponent();
                    }
                    else
                    {
                        Badge.SetText(string.Empty);
                        Badge.HideComponent();
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "RefreshCounter", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        public void HideButtons()
        {
            try
            {
                // Only hides the add row; the buttons keep whatever enabled state they had.
                stackAddPhoto.IsVisible = false;
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "HideButtons", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Metodo per la gestione del tap sull'immagine singola
        /// viene mostrato un popup con l'immagine a schermo intero.
        /// </summary>
        /// <param name="sender">Ogetto del tap.</param>
        /// <param name="e">Evento del tap.</param>
        private void DoubleTappedZoom_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The tap's Parameter must be a ZoomImage; anything else leaves zoomImage null and
                // the resulting exception is logged.
                var zoomImage = (e as TappedEventArgs).Parameter as ZoomImage;
                zoomImage.OpenPopup();
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "DoubleTappedZoom_Tapped", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Metodo per il controllo delle permission da applicazione.
        /// </summary>
        /// <returns>True se la permission è stata concessa, false se non è stata concessa.</returns>
        private async Task<bool> CheckPermissions()
        {
            try
            {
                // Storage is checked first, then the camera, and the camera is still requested
                // after storage is refused, so the user may see two toasts; true comes back only
                // when both are granted, for the gallery path too.
                bool checkSucceed = true;

                // A permission already granted is not requested again; otherwise the system prompt
                // appears and its answer decides.
                if (await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>() != PermissionStatus.Granted)
                {
                    if ((await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>()) != PermissionStatus.Granted)
                    {
                        DependencyService.Get<IGetToast>().GetToast("È necessaria l'autorizzazione alla memoria del dispositivo.", "", true);
                        checkSucceed = false;
                    }
                }

                if (await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>() != PermissionStatus.Granted)
                {
                    if ((await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>()) != PermissionStatus.Granted)
                    {
                        DependencyService.Get<IGetToast>().GetToast("È necessaria l'autorizzazione alla fotocamera per scattare le foto.", "", true);
                        checkSucceed = false;
                    }
                }

                return checkSucceed;
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "CheckPermissions", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                // An exception during the checks counts as refusal, so the caller aborts.
                return false;
            }
        }

        ///////////////////////////////////// TAP/SWIPE MANAGER \\\\\\\\\\\\\\\\\\\\\\\\\
        #region TAP/SWIPE MANAGER

        /// <summary>
        /// Metodo per la gestione del tap sul pulsante per l'aggiunta di una foto.
        /// </summary>
        /// <param name="o">Ogetto del tap.</param>
        /// <param name="e">Evento del tap.</param>
        public void OnAddPhotoTapped(object o, EventArgs e)
        {
            try
            {
                // The configuration JSON is parsed again on each tap, so changes to the session
                // configuration apply to the next photo.
                AppConfiguration conf = JsonConvert.DeserializeObject<AppConfiguration>(Session.AppWithValues.App.Configuration);

                // The limit counts every photo in the carousel, remote and new: with NumMaxPhoto 5
                // and five photos shown, the tap only shows a toast.
                if (ListPhoto.Count >= conf.NumMaxPhoto)
                {
                    DependencyService.Get<IGetToast>().GetToast("Hai raggiunto il numero massimo di foto", "", false);
                    return;
                }

                // The capture runs on the main thread as an async lambda; the buttons are disabled
                // while it runs so a second tap cannot start another capture.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        buttonAddPhoto.IsEnabled = false;
                        buttonLoadPhoto.IsEnabled = false;

                        // Without both permissions the buttons are re-enabled and nothing is
                        // captured.
                        if (!await CheckPermissions())
                        {
                            buttonAddPhoto.IsEnabled = true;
                            buttonLoadPhoto.IsEnabled = true;
                            return;
                        }

                        // The media plugin must be initialized before its camera flags and capture
                        // calls are used.
                        await CrossMedia.Current.Initialize();

                            // Capture needs both a camera and support for taking photos; otherwise
                            // a toast reports the error and no photo is added.
                            if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
                            {
                                //Lettura dalle opzioni presenti nella configuraizoni di applicazione
                                string fileName = string.Concat(DateTime.Now.ToString("yyyyMMdd_HHmmss"), ".jpg");
                                // The name comes from local time in yyyyMMdd_HHmmss form, so two
                                // shots in the same second share a name; ImageResizeRate 0 to 5 is
                                // cast to PhotoSize and anything else gives Large, e.g. 7 gives
                                // Large, and a compression rate of 0 or less falls back to 75.
                                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                                {
                                    Directory = "TorvaVio",
                                    DefaultCamera = CameraDevice.Rear,
                                    Name = fileName,
                                    PhotoSize = (conf != null && conf.ImageResizeRate >= 0 && conf.ImageResizeRate < 6) ? (PhotoSize)conf.ImageResizeRate : PhotoSize.Large,
                                    CompressionQuality = (conf != null && conf.ImageCompressionRate > 0) ? conf.ImageCompressionRate : 75,
                                    SaveToAlbum = true,
                                    RotateImage = true
                                });

                                // A null file means the user closed the camera without a photo, so
                                // nothing is added.
                                if (file == null)
                                {
                                    buttonAddPhoto.IsEnabled = true;
                                    buttonLoadPhoto.IsEnabled = true;
                                    return;
                                }

                                // The host is flagged as modified before the photo joins the
                                // lists.
                                if (mainPage != null)
                                    mainPage.SetLabelModifiedVisiblity(true);

                                AddImageToGrid(file);
                                buttonAddPhoto.IsEnabled = true;
                                buttonLoadPhoto.IsEnabled = true;
                            }
                            else
                            {
                                DependencyService.Get<IGetToast>().GetToast("Errore durante il caricamento della fotocamera", "", false);
                            }
                    }
                    catch (Exception exc)
                    {
                        Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "OnAddPhotoTapped(object o, EventArgs e)", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                    }
                    finally
                    {
                        // The buttons come back on every way out, a failure and a missing
                        // camera included.
                        buttonAddPhoto.IsEnabled = true;
                        buttonLoadPhoto.IsEnabled = true;
                    }
                });
            }
            catch(Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "OnAddPhotoTapped(object o, EventArgs e)", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                buttonAddPhoto.IsEnabled = true;
                buttonLoadPhoto.IsEnabled = true;
            }
            finally
            {
                buttonAddPhoto.IsEnabled = true;
                buttonLoadPhoto.IsEnabled = true;
            }
        }

        /// <summary>
        /// Metodo per la gestione del tap sul pulsante per il caricamento di una foto dalla galleria.
        /// </summary>
        /// <param name="o">Ogetto del tap.</param>
        /// <param name="e">Evento del tap.</param>
        public void OnLoadPhotoTapped(object o, EventArgs e)
        {
            try
            {
                // The gallery path applies the same photo limit as the camera path.
                AppConfiguration conf = JsonConvert.DeserializeObject<AppConfiguration>(Session.AppWithValues.App.Configuration);

                if (ListPhoto.Count >= conf.NumMaxPhoto)
                {
                    DependencyService.Get<IGetToast>().GetToast("Hai raggiunto il numero massimo di foto", "", false);
                    return;
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        buttonAddPhoto.IsEnabled = false;
                        buttonLoadPhoto.IsEnabled = false;

                        // Gallery picks also go through the camera permission check, so a refused
                        // camera blocks this path too.
                        if (!await CheckPermissions())
                        {
                            buttonAddPhoto.IsEnabled = true;
                            buttonLoadPhoto.IsEnabled = true;
                            return;
                        }

                        await CrossMedia.Current.Initialize();

                        // Unlike the camera path, size and compression here are fixed at Medium
                        // and 75 and do not come from the configuration.
                        var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                        {
                            PhotoSize = PhotoSize.Medium,
                            CompressionQuality = 75,
                            RotateImage = true
                        });

                        // Null means the user left the picker without choosing a photo.
                        if (file == null)
                        {
                            buttonAddPhoto.IsEnabled = true;
                            buttonLoadPhoto.IsEnabled = true;
                            return;
                        }

                        if (mainPage != null)
                            mainPage.SetLabelModifiedVisiblity(true);

                        AddImageToGrid(file);
                        buttonAddPhoto.IsEnabled = true;
                        buttonLoadPhoto.IsEnabled = true;
                    }
                    catch (Exception exc)
                    {
                        Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "OnLoadPhotoTapped", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                    }
                    finally
                    {
                        // The buttons come back on every way out, a failure included.
                        buttonAddPhoto.IsEnabled = true;
                        buttonLoadPhoto.IsEnabled = true;
                    }
                });
            }
            catch(Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "OnLoadPhotoTapped", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
                buttonAddPhoto.IsEnabled = true;
                buttonLoadPhoto.IsEnabled = true;
            }
            finally
            {
                buttonAddPhoto.IsEnabled = true;
                buttonLoadPhoto.IsEnabled = true;
            }
        }

        /// <summary>
        /// Metodo per la gestione dello swipe in basso.
        /// </summary>
        /// <param name="view">View interessata dallo swipe.</param>
        public void onBottomSwipe(View view)
        {

        }

        /// <summary>
        /// Metodo per la gestione dello swipe in alto.
        /// </summary>
        /// <param name="view"></param>
        public void onTopSwipe(View view)
        {

        }

        /// <summary>
        /// Same steps as HidePanel: host notified first, then the popup is popped, with failures
        /// logged.
        /// </summary>
        private async void OnCloseTapped(object sender, EventArgs e)
        {
            try
            {
                if (mainPage != null)
                {
                    mainPage.HidePanel();
                }
                await Navigation.PopPopupAsync();
            }
            catch(Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "OnCloseTapped", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Tapping the icon area while editing is locked either offers to enable editing or says
        /// the record cannot change; in any other state it does nothing.
        /// </summary>
        private async void OnStackIconTapped(object sender, EventArgs e)
        {
            try
            {
                // The flag stops a second prompt from stacking on one already open; it is set here
                // before each push.
                if (mainPage.IsPopupOpen)
                    return;

                // A record that can be modified while editing is off gets the enable prompt; a
                // record that cannot be modified gets an information popup.
                if (mainPage.IsEditing && !mainPage.IsComponentsEnabled && MainPage.currentObject != null && MainPage.currentObject.CanModify)
                {
                    mainPage.IsPopupOpen = true;
                    await Navigation.PushPopupAsync(new Popup.ConfirmPopup("AbilityContent", "Attenzione!", "Al momento la modifica è disabilitata, vuoi abilitarla?", "Sì", "No", mainPage, false), true);
                }
                else if (mainPage.IsEditing && MainPage.currentObject != null && !MainPage.currentObject.CanModify)
                {
                    mainPage.IsPopupOpen = true;
                    await Navigation.PushPopupAsync(new Popup.ConfirmPopup("CantModify", "Attenzione!", "Non è possibile modificare il record", "OK", mainPage), true);
                }
            }
            catch(Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "OnStackIconTapped", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// The default is false, so calling this with no argument disables the three inputs.
        /// </summary>
        public void EnableDisableComponent(bool enable = false)
        {
            try
            {
                buttonAddPhoto.IsEnabled = enable;
                buttonLoadPhoto.IsEnabled = enable;
                entryDescription.IsEnabled = enable;
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "EnableComponent", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Runs as each card comes into view and loads its description into the entry.
        /// </summary>
        private void OnPhotoAppearing(CardsView view, ItemAppearingEventArgs args)
        {
            try
            {
                _currentPhoto = args.Item as PhotoVideo;

                if (_currentPhoto != null)
                {
                    // Setting the entry text raises TextChanged when the text differs, so
                    // OnDescriptionTextChanged then runs for this photo with its own description.
                    entryDescription.Text = _currentPhoto.Description;
                }
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "OnPhotoAppearing", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        private void OnDescriptionTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // While no card is current, for example right after a rebind, typed text is not
                // stored anywhere.
                if (_currentPhoto != null)
                {
                    _currentPhoto.Description = entryDescription.Text;
                    // Pending uploads whose path matches the current photo take the new text, so
                    // the description travels with the stream; other entries keep theirs.
                    ListPhotoToAdd.ForEach(x => x.Description = x.FilePath.Equals(_currentPhoto.Image) ? entryDescription.Text : x.Description);

                    // Remote photos have no pending upload, so their edits go to
                    // ListPhotoToUpdate: the first edit adds an entry for the filename and later
                    // edits overwrite its description.
                    if (_currentPhoto.IsFromAzure)
                    {
                        if (ListPhotoToUpdate.Any(x => x.Filename.Equals(_currentPhoto.Image)))
                        {
                            ListPhotoToUpdate.Where(x => x.Filename.Equals(_currentPhoto.Image)).FirstOrDefault().Description = entryDescription.Text;
                        }
                        else
                        {
                            ListPhotoToUpdate.Add(new FileDescription(_currentPhoto.Image, entryDescription.Text));
                        }
                    }
                    
                    if (mainPage != null)
                        mainPage.SetLabelModifiedVisiblity(true);
                }
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "OnDescriptionTextChanged", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        private async void OnDeletePhotoTapped(object sender, EventArgs e)
        {
            try
            {
                // With no card on screen there is nothing to delete, so no confirmation appears.
                if (_currentPhoto == null)
                    return;

                // The removal itself is left to the confirm popup, which receives this page and
                // the photo to delete.
                await Navigation.PushPopupAsync(new Popup.ConfirmPopup("DeletePhoto", "Attenzione!", "Sei sicuro di voler eliminare la foto?", "Sì", "No", this, _currentPhoto), true);
            }
            catch(Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "OnDeletePhotoTapped", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        public void DeletePhoto(PhotoVideo p)
        {
            try
            {
                if (p == null)
                    return;

                // Matching is by Image path and only the first match is removed.
                if (ListPhoto.Any(x => x.Image.Equals(p.Image)))
                {
                    ListPhoto.Remove(ListPhoto.Where(x => x.Image.Equals(p.Image)).First());
                }

                // The pending upload with the same path is dropped too, with the stream it holds
                // open, so a deleted photo that was never sent is not uploaded. Photos that came
                // from remote storage have no entry here.
                if(ListPhotoToAdd.Any(x => x.FilePath.Equals(p.Image)))
                {
                    ListPhotoToAdd.Where(x => x.FilePath.Equals(p.Image)).First().Stream?.Dispose();
                    ListPhotoToAdd.Remove(ListPhotoToAdd.Where(x => x.FilePath.Equals(p.Image)).First());
                }

                // Rebinding clears the current photo and updates the badge count.
                UpdateImages();
            }
            catch (Exception exc)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "SliderPhotoView", "DeletePhoto", string.Empty, exc.ToString(), string.Empty, Session.User != null ? Session.User.Username : new UserClient().Username, Session.DeviceInfo, string.Empty));
            }
        }

        private async void OnImageDoubleTap(object sender, EventArgs e)
        {
            // The sender must be a CachedImage; its source opens in a zoom popup.
            await Navigation.PushPopupAsync(new ImageZoomPopup((sender as FFImageLoading.Forms.CachedImage).Source), true);
        }

        #endregion
    }
}
