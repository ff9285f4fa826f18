using EltaNia.Classes;

using EltaNia.Models;
using EltaNia.PopupPages;
using Newtonsoft.Json;
using Plugin.AudioRecorder;
using Plugin.LocalNotifications;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        #region declarations
        
        /// <summary>
        /// Fields hold the record being shown, the list it belongs to and its position, plus
        /// availability flags reported by the Microphone callbacks and the edit state of the page.
        /// </summary>
        EltaNia.Context data;
        DataEntityItem item;
        List<DataEntityItem> items;
        bool isMicrophoneAvailable;
        bool isCameraAvailable;
        bool isGpsAvailable;
        /// <summary>
        /// isDirty is mirrored into ParentLayout.StyleId as the string "true" or "false"; every
        /// place that changes one also sets the other, so keep them in step.
        /// </summary>
        bool isDirty;
        bool isNew;
        int count;
        AudioRecorderService recorderService;
        AudioPlayer player;
        EltaNia.CustomPopupPages.Recorder recorderPopup;
        Microphone microphone;
        
        #endregion

        #region constructor

        /// <summary>
        /// Builds the layout, wires the Microphone callbacks before Initialize so availability and
        /// load events reported during it reach this page, then loads the media for the record.
        /// </summary>
        public MainPage(EltaNia.Context ctx, DataEntityItem itm, List<DataEntityItem> col, int idx)
        {
            InitializeComponent();
            this.data = ctx;
            this.item = itm;
            this.items = col;
            this.count = idx;
            NavigationPage.SetBackButtonTitle(this, "Home");
            this.Title = this.item.ETY;
            this.recorderService = new AudioRecorderService();
            this.recorderPopup = new EltaNia.CustomPopupPages.Recorder();
            this.player = new AudioPlayer();
            this.microphone = new Microphone();
            // These handlers must be assigned before Initialize runs, otherwise availability
            // reported during initialization is not recorded in the flags.
            this.microphone.OnMicrophoneAvailable = OnMicrophoneAvailable;
            this.microphone.OnCameraAvailable = OnCameraAvailable;
            this.microphone.OnGPSAvailable = OnGPSAvailable;
            this.microphone.OnSaveStart = OnSaveStart;
            this.microphone.OnSaveEnd = OnSaveEnd;
            this.microphone.OnLoadStart = OnLoadStart;
            this.microphone.OnLoadEnd = OnLoadEnd;
            this.microphone.Initialize();
            // indicatorVisibility reads item.AUDIO, PHOTO and VIDEO, so item must already be set;
            // a null code throws here.
            this.indicatorVisibility();
            this.loadAudioVideoPhoto();
            // CompareTo is an ordinal-culture string comparison: the record counts as new only
            // when its IDE sorts before "New-item-ID", not when it equals it.
            this.isNew = (this.item.IDE.CompareTo("New-item-ID") < 0);
            // StyleId starts unset on a freshly built layout; Convert.ToBoolean returns false for
            // a null string and throws FormatException for any text other than "true" or "false".
            this.isDirty = System.Convert.ToBoolean(this.ParentLayout.StyleId);
            // Resets the mirrored flag so a later read of StyleId matches isDirty.
            this.ParentLayout.StyleId = "false";
            ForegroundLayout.IsVisible = false;
        }

        #endregion

        #region methods

        /// <summary>
        /// Replaces the record and list without rebuilding the layout or reloading media; the
        /// visibility of the media grids is left as it was.
        /// </summary>
        public void setData(EltaNia.Context ctx, DataEntityItem itm, List<DataEntityItem> col, int idx)
        {
            this.data = ctx;
            this.item = itm;
            this.items = col;
            this.count = idx;
        }

        /// <summary>
        /// Each grid's StyleId stores the record's media code, which OnVideoTapped and
        /// OnPhotoTapped switch on later. Code "N" hides the grid; any other code leaves visibility
        /// unchanged, and the grids start hidden.
        /// </summary>
        void indicatorVisibility()
        {
            gridAudio.StyleId = this.item.AUDIO;
            if (this.item.AUDIO.CompareTo("N") == 0)
            {
                gridAudio.IsVisible = false;
            }
            gridPhoto.StyleId = this.item.PHOTO;
            if (this.item.PHOTO.CompareTo("N") == 0)
            {
                gridPhoto.IsVisible = false;
            }
            gridVideo.StyleId = this.item.VIDEO;
            if (this.item.VIDEO.CompareTo("N") == 0)
            {
                gridVideo.IsVisible = false;
            }
        }

        void OnMicrophoneAvailable(bool status)
        {
            System.Diagnostics.Debug.WriteLine("OnMicrophoneAvailable() > " + status);
            this.isMicrophoneAvailable = status;
        }

        void OnCameraAvailable(bool status)
        {
            System.Diagnostics.Debug.WriteLine("OnCameraAvailable() > " + status);
            this.isCameraAvailable = status;
        }

        void OnGPSAvailable(bool status)
        {
            System.Diagnostics.Debug.WriteLine("OnGPSAvailable() > " + status);
            this.isGpsAvailable = status;
        }

        void OnSaveStart()
        {
            System.Diagnostics.Debug.WriteLine("OnSaveStart()");
            // Buttons stay disabled until OnSaveEnd, so a second capture cannot start while media
            // is being saved.
            this.switchButtons(false);
        }

        void OnSaveEnd()
        {
            System.Diagnostics.Debug.WriteLine("OnSaveEnd()");
            // Closes the busy overlay opened by OnVideoTapped or OnPhotoTapped before buttons are
            // enabled again.
            this.OnBackgroundTapped(null, null);
            this.switchButtons(true);
        }

        void OnLoadStart()
        {
            System.Diagnostics.Debug.WriteLine("OnLoadStart()");
            this.switchButtons(false);
        }

        void OnLoadEnd()
        {
            System.Diagnostics.Debug.WriteLine("OnLoadEnd()");
            this.switchButtons(true);
        }

        /// <summary>
        /// Enables or disables every top-bar and media button together. The pin follows GPS
        /// availability instead of the status argument, so it stays disabled without GPS even when
        /// status is true.
        /// </summary>
        void switchButtons(bool status)
        {
            imageAudio.IsEnabled = status;
            imageVideo.IsEnabled = status;
            imagePhoto.IsEnabled = status;
            imageSave.IsEnabled = status;
            imageLock.IsEnabled = status;
            imageUndo.IsEnabled = status;
            imageEdit.IsEnabled = status;
            imageCancel.IsEnabled = status;
            imagePin.IsEnabled = this.isGpsAvailable;
        }

        /// <summary>
        /// After confirmation, hides the edit controls, clears both dirty flags and reloads the
        /// record, discarding unsaved changes.
        /// </summary>
        async void OnUndoTapped(object sender, EventArgs e)
        {
            if (await DisplayAlert("Attenzione", "Annullare le modifiche?", "Si", "No"))
            {
                imageEdit.IsVisible = false;
                imageUndo.IsVisible = false;
                imageCancel.IsVisible = false;
                this.isDirty = false;
                this.ParentLayout.StyleId = "false";
                this.OnContentTapped(null, null);
                this.ReLoad();
            }
        }

        /// <summary>
        /// Builds a media row for the captured photo and stores it through Microphone; async void
        /// means a failure while reading the bytes is not returned to the caller.
        /// </summary>
        async void savePhoto(MediaFile f)
        {
            DataEntityMediaItem i = new DataEntityMediaItem();
            i.IDM = this.microphone.getUniqueId();
            i.IDE = prefs.IDE;
            i.TYPE = Microphone.PhotoType;
            i.NAME = f.Path;
            i.DESCR = Microphone.PhotoPrefix + ".jpg";
            i.DATA = await Microphone.GetMediaFileBytes(f);
            this.microphone.savePhoto(this.data, i);
        }

        async void saveVideo(MediaFile f)
        {
            DataEntityMediaItem i = new DataEntityMediaItem();
            i.IDM = this.microphone.getUniqueId();
            i.IDE = prefs.IDE;
            i.TYPE = Microphone.VideoType;
            i.NAME = f.Path;
            i.DESCR = Microphone.VideoPrefix + ".mp4";
            i.DATA = await Microphone.GetMediaFileBytes(f);
            this.microphone.saveVideo(this.data, i);
        }

        /// <summary>
        /// The status argument is not read; the bytes come from the popup's media path while NAME
        /// takes the recorder service's file path.
        /// </summary>
        void saveAudio(bool status)
        {
            DataEntityMediaItem i = new DataEntityMediaItem();
            i.IDM = this.microphone.getUniqueId();
            i.IDE = prefs.IDE;
            i.TYPE = Microphone.AudioType;
            i.NAME = this.recorderService.FilePath;
            i.DESCR = Microphone.AudioPrefix + ".m4a";
            i.DATA = Microphone.GetAudio(this.recorderPopup.getMediaPath());
            this.microphone.saveAudio(this.data, i);
        }

        async void playAudio(String path)
        {
            this.player.playAudio(path);
        }

        async void loadAudioVideoPhoto()
        {
            MicrophoneOptions options = new MicrophoneOptions();
            options = Microphone.applyOptions(options, null, this.item);
            this.microphone.findAudioAsync(this.data, options);
        }

        /// <summary>
        /// Hides editing controls; only a dirty record is written, and then both dirty flags are
        /// cleared. A clean record just re-enables the buttons.
        /// </summary>
        async void OnSaveTapped(object sender, EventArgs e)
        {
            labelIsModified.Text = "*";
            labelState.Text = "";
            labelState.Text = "";
            this.OnBackgroundTapped(null, null);
            imageEdit.IsVisible = false;
            imageUndo.IsVisible = false;
            imageCancel.IsVisible = false;
            imageLock.IsVisible = false;

            if (this.isDirty)
            {
                this.data.UpdateItem(this.item);
                this.ParentLayout.StyleId = "false";
                this.isDirty = false;
            }
            else
            {
                this.switchButtons(true);
            }
        }

        /// <summary>
        /// Shows the editing controls. The page becomes dirty only when Microphone reports changes
        /// and its item belongs to the current IDE.
        /// </summary>
        async void OnEditTapped(object sender, EventArgs e)
        {
            imageEdit.IsVisible = true;
            imageUndo.IsVisible = true;
            imageCancel.IsVisible = true;
            imageLock.IsVisible = true;
            if (this.microphone.isDirty)
            {

                DataEntityItem i = this.microphone.getItem() as DataEntityItem;
                if (i.DATA.IDE.CompareTo(prefs.IDE) == 0)
                {
                    this.isDirty = true;
                    this.ParentLayout.StyleId = "true";
                }
            }
        }

        /// <summary>
        /// Opens the recorder popup only when no recording is running; otherwise it shows an alert.
        /// The dirty check runs once the popup push has completed, not when the popup closes.
        /// </summary>
        async void OnAudioTapped(object sender, EventArgs e)
        {
            switch (this.recorderService.IsRecording)
            {
                case true:
                    await DisplayAlert("Attenzione", "Registrazione non disponibile", "Ok");
                    break;
                default:
                    this.recorderService.StopRecording();
                    this.recorderPopup.setRecorder(this.recorderService);
                    this.recorderPopup.setPlayer(this.player);
                    recorderPopup.setSaveCallback(this.saveAudio);
                    recorderPopup.setPlayCallback(this.playAudio);
                    await Navigation.PushPopupAsync(this.recorderPopup);
                    if (this.microphone.isDirty)
                    {
                        this.isDirty = this.microphone.isDirty;
                        // Takes Microphone's copy of the record as the page's item so later saves
                        // write the changed data.
                        this.item = this.microphone.getItem() as DataEntityItem; ;
                        this.ParentLayout.StyleId = "true";
                    }
                    break;
            }
        }

        async void OnPinTapped(object sender, EventArgs e)
        {
            if (! this.isGpsAvailable)
            {
                await DisplayAlert("Attenzione", "GPS non disponibile", "Ok");
            }
            else
            {
                // The location call is not awaited, so possition may still hold the previous value
                // when it is read.
                this.microphone.getCurrentLocationAsync();
                labelState.Text = this.microphone.possition;
                this.OnEditTapped(null, null);
            }    
        }

        /// <summary>
        /// Hides the busy overlay and its indicator; also called directly with null arguments.
        /// </summary>
        async void OnBackgroundTapped(object sender, EventArgs e)
        {
            this.stackForeground.IsVisible = false;
            this.ForegroundLayout.IsVisible = false;
            this.indicatorBackground.IsVisible = false;
        }

        /// <summary>
        /// Navigation is blocked for a new record and for unsaved changes; otherwise ReLoad(false)
        /// moves back and ReLoad(true) moves forward.
        /// </summary>
        async void OnPrevTapped(object sender, EventArgs e)
        {
            if (this.isNew)
            {
                await DisplayAlert("Attenzione", "Salvare i dati prima di cambiare scheda!", "Ok");
            }
            else if (this.isDirty)
            {
                await DisplayAlert("Attenzione", "Salvare o annullare le modifiche prima di cambiare scheda!", "Ok");
            }
            else
            {
                this.ReLoad(false);
            }
        }

        async void OnNextTapped(object sender, EventArgs e)
        {
            if (this.isNew)
            {
                await DisplayAlert("Attenzione", "Salvare i dati prima di cambiare scheda!", "Ok");
            }
            else if (this.isDirty)
            {
                await DisplayAlert("Attenzione", "Salvare o annullare le modifiche prima di cambiare scheda!", "Ok");
            }
            else
            {
                this.ReLoad(true);
            }
        }

        async void OnAudioLoad(Stream stream)
        {
            if (microphone.findAudioStream(this.data, stream))
            {
                await DisplayAlert("Attenzione", "Audio scodificato nel file!", "Ok");
            }
        }

        /// <summary>
        /// Acts on the media code held in gridVideo.StyleId: Y plays stored video, C records from
        /// the camera, L picks from the gallery, M and N show alerts, and anything else does
        /// nothing.
        /// </summary>
        async void OnVideoTapped(object sender, EventArgs e)
        {
            switch (this.gridVideo.StyleId)
            {
                case "Y":
                    player.setBlob(this.data.QueryVideo(this.data.prefs.IDE));
                    player.playVideo();
                    break;
                case "C":
                    // Camera availability is queried again on each tap instead of relying on the
                    // value reported at start-up.
                    this.isCameraAvailable = CrossMedia.Current.IsCameraAvailable;
                    if (!this.isCameraAvailable)
                    {
                        await DisplayAlert("Attenzione", "Camera non disponibile", "Ok");
                    }
                    else
                    {
                        // The save callback is set before capture starts so the captured file is
                        // routed to saveVideo.
                        this.microphone.setCallbackSave(this.saveVideo);
                        this.indicatorBackground.Opacity = 0.3;
                        this.indicatorBackground.IsVisible = true;
                        this.stackForeground.IsVisible = true;
                        this.ForegroundLayout.IsVisible = true;
                        this.microphone.takeVideo();
                    }
                    break;
                case "L":
                    this.isMicrophoneAvailable = await this.microphone.checkPermissionAsync();
                    if (!this.isMicrophoneAvailable)
                    {
                        await DisplayAlert("Attenzione", "Accesso alla galleria non approvato", "Ok");
                    }
                    else
                    {
                        this.microphone.setCallbackLoad(this.loadFromGalleryCallback);
                        this.indicatorBackground.Opacity = 0.3;
                        this.indicatorBackground.IsVisible = true;
                        this.stackForeground.IsVisible = true;
                        this.ForegroundLayout.IsVisible = true;
                        this.microphone.loadFromGallery("video");
                    }
                    break;
                case "M":
                    await DisplayAlert("Attenzione", "Dati multimediali privati", "Ok");
                    break;
                case "N":
                    await DisplayAlert("Attenzione", "Dati multimediali inesistenti", "Ok");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Same code handling as OnVideoTapped, applied to photos and gridPhoto.StyleId.
        /// </summary>
        async void OnPhotoTapped(object sender, EventArgs e)
        {
            switch (this.gridPhoto.StyleId)
            {
                case "Y":
                    player.setBlob(this.data.QueryImage(this.data.prefs.IDE));
                    player.displayImage();
                    break;
                case "C":
                    this.isCameraAvailable = CrossMedia.Current.IsCameraAvailable;
                    if (!this.isCameraAvailable)
                    {
                        await DisplayAlert("Attenzione", "Camera non disponibile", "Ok");
                    }
                    else
                    {
                        this.microphone.setCallbackSave(this.savePhoto);
                        this.indicatorBackground.Opacity = 0.3;
                        this.indicatorBackground.IsVisible = true;
                        this.stackForeground.IsVisible = true;
                        this.ForegroundLayout.IsVisible = true;
                        this.microphone.takePicture();
                    }
                    break;
                case "L":
                    this.isMicrophoneAvailable = await this.microphone.checkPermissionAsync();
                    if (!this.isMicrophoneAvailable)
                    {
                        await DisplayAlert("Attenzione", "Accesso alla galleria non approvato", "Ok");
                    }
                    else
                    {
                        this.microphone.setCallbackLoad(this.loadFromGalleryCallback);
                        this.indicatorBackground.Opacity = 0.3;
                        this.indicatorBackground.IsVisible = true;
                        this.stackForeground.IsVisible = true;
                        this.ForegroundLayout.IsVisible = true;
                        this.microphone.loadFromGallery("photo");
                    }
                    break;
                case "M":
                    await DisplayAlert("Attenzione", "Dati multimediali privati", "Ok");
                    break;
                case "N":
                    await DisplayAlert("Attenzione", "Dati multimediali inesistenti", "Ok");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Unsaved changes block leaving the page. A new record asks for confirmation; an existing
        /// record is popped straight away without animation.
        /// </summary>
        async void OnCancelTapped(object sender, EventArgs e)
        {
            if (this.isDirty)
            {
                await DisplayAlert("Attenzione", "Ci sono modifiche non salvate!", "Ok");
                return;
            }

            if (this.isNew)
            {
                if (await DisplayAlert("Attenzione", "Annullare l'nserimento?", "Si", "No"))
                {
                    await Navigation.PopAsync(false);
                }
            }
            else
            {
                await Navigation.PopAsync(false);
            }
        }

        /// <summary>
        /// Handles the gallery result code: S hides the overlay and loads the picked stream, while
        /// E, X and P only hide the overlay. The catch rethrows, so exceptions still reach the
        /// caller.
        /// </summary>
        void loadFromGalleryCallback(object v)
        {
            try
            {
                System.Diagnostics.Debug.WriteLine("loadFromGalleryCallback() > " + v);
                switch (v.ToString())
                {
                    case "S":
                        this.stackForeground.IsVisible = false;
                        this.ForegroundLayout.IsVisible = false;
                        this.indicatorBackground.IsVisible = false;
                        // The stream is always tagged as VideoType, including for picks started
                        // from OnPhotoTapped.
                        this.microphone.loadMediaStream(
                            this.data,
                            prefs.IDE,
                            Microphone.VideoType,
                            this.microphone.mediaFile.GetStream(),
                            item.SVIDKEY,
                            item.SPHOTKEY
                        );
                        break;
                    case "E":
                        this.stackForeground.IsVisible = false;
                        this.ForegroundLayout.IsVisible = false;
                        this.indicatorBackground.IsVisible = false;
                        break;
                    case "X":
                        this.stackForeground.IsVisible = false;
                        this.ForegroundLayout.IsVisible = false;
                        this.indicatorBackground.IsVisible = false;
                        break;
                    case "P":
                        this.stackForeground.IsVisible = false;
                        this.ForegroundLayout.IsVisible = false;
                        this.indicatorBackground.IsVisible = false;
                        break;
                    default:
                        break;
                }
            } 
            catch (Exception e)
            {
                throw;
            }
        }

        void userPickFile()
        {
            System.Diagnostics.Debug.WriteLine("userPickFile() > ");
        }

        #endregion

        #region layout

        RelativeLayout RelativeContainer;
        StackLayout MainContainer;
        StackLayout ParentLayout;
        StackLayout stackTopbar;
        Grid gridTopbar;
        StackLayout stackSave;
        Image imageSave;
        Label labelIsModified;
        Image imageEdit;
        Image imageLock;
        StackLayout stackState;
        Label labelState;
        Image imageUndo;
        Image imageCancel;
        ScrollView scrollParentContent;
        StackLayout testLayout;
        StackLayout stackFooter;
        Grid gridFooter;
        StackLayout gridSx;
        Grid gridPosition;
        Image imagePin;
        Grid gridAudio;
        Image imageAudio;
        EltaNia.UIControls.Badge badgeAudio;
        Image imagePrevPage;
        Label labelIndexPage;
        Image imageNextPage;
        StackLayout gridMedia;
        Grid gridVideo;
        Image imageVideo;
        EltaNia.UIControls.Badge badgeVideo;
        Grid gridPhoto;
        Image imagePhoto;
        EltaNia.UIControls.Badge badgePhoto;
        Grid ForegroundLayout;
        StackLayout stackForeground;
        ActivityIndicator indicatorBackground;

        void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            RelativeContainer = new RelativeLayout
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                IsClippedToBounds = true
            };

            MainContainer = new StackLayout
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };

            ParentLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromRgb(110, 110, 110),
                Spacing = 0
            };

            // top bar
            stackTopbar = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 50,
                MinimumHeightRequest = 50,
                StyleId = "Topbar"
            };

            gridTopbar = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(10, 0),
                ColumnSpacing = 0
            };
            gridTopbar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridTopbar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridTopbar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            StackLayout stackTopLeft = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            Grid.SetColumn(stackTopLeft, 0);

            stackSave = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            imageSave = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                HeightRequest = 25
            };
            TapGestureRecognizer saveTap = new TapGestureRecognizer();
            saveTap.Tapped += OnSaveTapped;
            imageSave.GestureRecognizers.Add(saveTap);
            stackSave.Children.Add(imageSave);

            labelIsModified = new Label
            {
                Text = "*",
                Margin = new Thickness(3, 0, 0, 0),
                TextColor = Color.White,
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false
            };
            stackSave.Children.Add(labelIsModified);
            stackTopLeft.Children.Add(stackSave);

            imageEdit = new Image
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                IsVisible = false
            };
            TapGestureRecognizer editTap = new TapGestureRecognizer();
            editTap.Tapped += OnEditTapped;
            imageEdit.GestureRecognizers.Add(editTap);
            stackTopLeft.Children.Add(imageEdit);

            imageLock = new Image
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                IsVisible = false
            };
            stackTopLeft.Children.Add(imageLock);
            gridTopbar.Children.Add(stackTopLeft);

            stackState = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            Grid.SetColumn(stackState, 1);

            labelState = new Label
            {
                FontSize = 18,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            stackState.Children.Add(labelState);
            gridTopbar.Children.Add(stackState);

            StackLayout stackTopRight = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(stackTopRight, 2);

            imageUndo = new Image
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 0, 20, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                IsVisible = false
            };
            TapGestureRecognizer undoTap = new TapGestureRecognizer();
            undoTap.Tapped += OnUndoTapped;
            imageUndo.GestureRecognizers.Add(undoTap);
            stackTopRight.Children.Add(imageUndo);

            imageCancel = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                HeightRequest = 25
            };
            TapGestureRecognizer cancelTap = new TapGestureRecognizer();
            cancelTap.Tapped += OnCancelTapped;
            imageCancel.GestureRecognizers.Add(cancelTap);
            stackTopRight.Children.Add(imageCancel);
            gridTopbar.Children.Add(stackTopRight);

            stackTopbar.Children.Add(gridTopbar);
            ParentLayout.Children.Add(stackTopbar);

            // content
            Xamarin.Forms.PancakeView.PancakeView pancakeContent = new Xamarin.Forms.PancakeView.PancakeView
            {
                CornerRadius = new CornerRadius(30, 30, 0, 0),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            scrollParentContent = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(0, 10)
            };

            testLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                BackgroundColor = Color.White,
                Margin = new Thickness(0),
                Padding = new Thickness(10)
            };
            TapGestureRecognizer contentTap = new TapGestureRecognizer();
            contentTap.Tapped += OnContentTapped;
            testLayout.GestureRecognizers.Add(contentTap);

            scrollParentContent.Content = testLayout;
            pancakeContent.Content = scrollParentContent;
            ParentLayout.Children.Add(pancakeContent);

            // footer
            stackFooter = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                HeightRequest = 40,
                MinimumHeightRequest = 40,
                StyleId = "Footer"
            };

            gridFooter = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Padding = new Thickness(10, 0),
                ColumnSpacing = 0
            };
            gridFooter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridFooter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridFooter.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            gridSx = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Spacing = 10,
                Orientation = StackOrientation.Horizontal
            };

            gridPosition = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                IsVisible = false
            };
            gridPosition.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            imagePin = new Image
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                StyleId = "Pin"
            };
            TapGestureRecognizer pinTap = new TapGestureRecognizer();
            pinTap.Tapped += OnPinTapped;
            imagePin.GestureRecognizers.Add(pinTap);
            gridPosition.Children.Add(imagePin);
            gridSx.Children.Add(gridPosition);

            gridAudio = new Grid
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                WidthRequest = 40
            };
            gridAudio.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            gridAudio.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            TapGestureRecognizer audioTap = new TapGestureRecognizer();
            audioTap.Tapped += OnAudioTapped;
            gridAudio.GestureRecognizers.Add(audioTap);

            imageAudio = new Image
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                StyleId = "Audio"
            };
            Grid.SetRow(imageAudio, 0);
            Grid.SetRowSpan(imageAudio, 2);
            gridAudio.Children.Add(imageAudio);

            badgeAudio = new EltaNia.UIControls.Badge();
            gridAudio.Children.Add(badgeAudio);
            gridSx.Children.Add(gridAudio);
            gridFooter.Children.Add(gridSx);

            Grid gridPager = new Grid
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                ColumnSpacing = 10
            };
            Grid.SetColumn(gridPager, 1);
            gridPager.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            gridPager.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            gridPager.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            imagePrevPage = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 30,
                HeightRequest = 30,
                StyleId = "Prev",
                IsVisible = false
            };
            Grid.SetColumn(imagePrevPage, 0);
            TapGestureRecognizer prevTap = new TapGestureRecognizer();
            prevTap.Tapped += OnPrevTapped;
            imagePrevPage.GestureRecognizers.Add(prevTap);
            gridPager.Children.Add(imagePrevPage);

            labelIndexPage = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0),
                TextColor = Color.White,
                FontSize = 20
            };
            labelIndexPage.FontFamily = (string)Application.Current.Resources["BoldFont"];
            Grid.SetColumn(labelIndexPage, 1);
            gridPager.Children.Add(labelIndexPage);

            imageNextPage = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 30,
                HeightRequest = 30,
                StyleId = "Next",
                IsVisible = false
            };
            Grid.SetColumn(imageNextPage, 2);
            TapGestureRecognizer nextTap = new TapGestureRecognizer();
            nextTap.Tapped += OnNextTapped;
            imageNextPage.GestureRecognizers.Add(nextTap);
            gridPager.Children.Add(imageNextPage);
            gridFooter.Children.Add(gridPager);

            gridMedia = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                Spacing = 10,
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(gridMedia, 2);

            gridVideo = new Grid
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                WidthRequest = 40
            };
            gridVideo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            gridVideo.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            TapGestureRecognizer videoTap = new TapGestureRecognizer();
            videoTap.Tapped += OnVideoTapped;
            gridVideo.GestureRecognizers.Add(videoTap);

            imageVideo = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                StyleId = "Photo"
            };
            Grid.SetRow(imageVideo, 0);
            Grid.SetRowSpan(imageVideo, 2);
            gridVideo.Children.Add(imageVideo);

            badgeVideo = new EltaNia.UIControls.Badge();
            Grid.SetColumn(badgeVideo, 0);
            Grid.SetRow(badgeVideo, 0);
            gridVideo.Children.Add(badgeVideo);
            gridMedia.Children.Add(gridVideo);

            gridPhoto = new Grid
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 0,
                WidthRequest = 40,
                RowSpacing = 0,
                IsVisible = false
            };
            gridPhoto.RowDefinitions.Add(new RowDefinition { Height = new GridLength(25) });
            gridPhoto.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            TapGestureRecognizer photoTap = new TapGestureRecognizer();
            photoTap.Tapped += OnPhotoTapped;
            gridPhoto.GestureRecognizers.Add(photoTap);

            imagePhoto = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 25,
                HeightRequest = 25,
                StyleId = "Photo"
            };
            Grid.SetRow(imagePhoto, 0);
            Grid.SetRowSpan(imagePhoto, 2);
            gridPhoto.Children.Add(imagePhoto);

            badgePhoto = new EltaNia.UIControls.Badge();
            Grid.SetColumn(badgePhoto, 0);
            Grid.SetRow(badgePhoto, 0);
            gridPhoto.Children.Add(badgePhoto);
            gridMedia.Children.Add(gridPhoto);
            gridFooter.Children.Add(gridMedia);

            stackFooter.Children.Add(gridFooter);
            ParentLayout.Children.Add(stackFooter);
            MainContainer.Children.Add(ParentLayout);

            RelativeContainer.Children.Add(MainContainer,
                Constraint.RelativeToParent(parent => parent.X * 0),
                Constraint.RelativeToParent(parent => parent.Y * 0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            // busy overlay
            ForegroundLayout = new Grid
            {
                IsVisible = false
            };
            TapGestureRecognizer backgroundTap = new TapGestureRecognizer();
            backgroundTap.Tapped += OnBackgroundTapped;
            ForegroundLayout.GestureRecognizers.Add(backgroundTap);

            stackForeground = new StackLayout
            {
                Opacity = 0.3,
                BackgroundColor = Color.Black
            };
            ForegroundLayout.Children.Add(stackForeground);

            indicatorBackground = new ActivityIndicator
            {
                Color = Color.White,
                Opacity = 1,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 80,
                HeightRequest = 80,
                IsRunning = false,
                IsVisible = false
            };
            ForegroundLayout.Children.Add(indicatorBackground);

            RelativeContainer.Children.Add(ForegroundLayout,
                Constraint.RelativeToParent(parent => parent.X * 0),
                Constraint.RelativeToParent(parent => parent.Y * 0),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            Content = RelativeContainer;
        }

        #endregion
    }
}
