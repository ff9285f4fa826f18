/*
 * Shows a confirmation popup whose two buttons run the action picked by a string key passed to a
 * constructor. Each constructor first runs the default one, then fills the title, text and button
 * labels and keeps the context objects its action needs: pages, media views, a registration
 * request or the record to save. OnConfirmClicked and OnDeleteClicked switch on that key, run the
 * work, and close the popup on every branch that does not throw. The static SaveRecord sends a
 * record and its media to the service. If that fails, it hands the record to SaveLocalRecord,
 * which copies the media into app folders and upserts a SQLite row that LoadSavedRecord can later
 * resend. GetPrimaryObjectDescription builds a record's display text, and GDPRToggled keeps
 * Confirm disabled until every mandatory consent switch is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalbeVo;
using EltaNia.Services;
using System.IO;
using EltaNia.UIControls;
using Newtonsoft.Json;
using EltaNia.Helpers;
using Xamarin.Essentials;
using static EltaNia.Helpers.ObjectCreater;
using EltaNia.Pages;
using Rg.Plugins.Popup.Extensions;
using EltaNia.Model;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Action key that selects the branch taken in both OnConfirmClicked and OnDeleteClicked.
        /// </summary>
        string IdObject;
        /// <summary>
        /// File path of the clip removed by the DeleteAudio key. Only the constructor that takes a
        /// path and an AudioView sets it.
        /// </summary>
        string pathAudioToDelete;
        string jsonContentForLocal;
        string rowKeyForLocal;
        /// <summary>
        /// Records shown on the saved-records page. DeleteSavedObject removes objectDetail from
        /// this list, and before a server delete it checks that some entry has the same RowKey. The
        /// default constructor leaves it empty, so that check finds nothing unless the list
        /// constructor supplied real data.
        /// </summary>
        List<ObjectDetail> List;
        /// <summary>
        /// The record targeted by DeleteSavedObject. Its IsOffline flag chooses between deleting
        /// the local SQLite row and calling the service.
        /// </summary>
        ObjectDetail objectDetail;
        ListView listViewSavedObject;
        /// <summary>
        /// The record being saved, or the one whose positions are loaded. SaveObject reads its
        /// positions, RowKey, stored consents and state. SavePosition reads its position list.
        /// </summary>
        ObjectDetail currentObject;
        /// <summary>
        /// Saved-records page to refresh or filter. Several constructors leave it null. SaveObject
        /// and SaveRecord check for null, but DeleteSavedObject and CloseFilter call it without a
        /// check, so those keys need a constructor that sets it.
        /// </summary>
        ListObjectSaved listObjectSavedPage;
        /// <summary>
        /// True when an existing record is being saved. It makes SaveObject reuse the record's
        /// rowKey, and it chooses whether consent texts come from the record or from the app's
        /// current GDPR configuration.
        /// </summary>
        bool isEditing = false;
        /// <summary>
        /// Passed to SaveRecord as its loadRecordFromLocal argument. While it is false, a
        /// successful online save pops the modal underneath. The media constructor leaves it false.
        /// </summary>
        bool loadRecordFromLocal = false;
        bool loadPosition = false;
        /// <summary>
        /// When true, RegisterUser asks the service whether the VAT number already belongs to a
        /// company before it sends the registration.
        /// </summary>
        bool isCompanyRegistration = false;
        /// <summary>
        /// Read only by the Undo key. MainPage.Undo runs only when this is true; otherwise Confirm
        /// just clears the page's popup flag.
        /// </summary>
        bool undo = false;
        Label labelCounter;
        /// <summary>
        /// Source of the recorded clip lists. SaveObject reads ListPathToAdd and ListPath from it,
        /// and DeleteAudio removes entries from both and refreshes its grid.
        /// </summary>
        EltaNia.UIControls.AudioView audioView;
        StackLayout stackNoResult;
        /// <summary>
        /// Provides the photo lists for SaveObject and performs DeletePhoto. The media constructor
        /// replaces a null view with an empty one.
        /// </summary>
        SliderPhotoView SliderPhotoView;
        SliderVideoView SliderVideoView;
        /// <summary>
        /// Registration payload sent by RegisterUser. CompanyExist is written on it just before
        /// sending.
        /// </summary>
        RegisterAccountRequest registerAccountRequest;
        /// <summary>
        /// When set, its components are re-enabled after every Confirm, and after Cancel on
        /// RegisterUser.
        /// </summary>
        RegistrationPage registrationPage;
        /// <summary>
        /// Request run by ButtonExecute. The default constructor gives it an empty request, so it
        /// is never null before the execute constructor replaces it.
        /// </summary>
        ExecuteMethodRequest requestExecute;
        BaseUIObject objExecute;
        /// <summary>
        /// Optional host page. The handlers check it for null before touching it, except
        /// ButtonExecute, which passes it to ExecuteDLL as it is.
        /// </summary>
        MainPage mainPage;
        /// <summary>
        /// Card that DeleteSavedObject asks the list page to remove once the record is gone.
        /// </summary>
        RecordCardView _recordCardView;
        EltaNia.Model.PhotoVideo currentPhoto;
        /// <summary>
        /// Photo or video item removed by DeletePhoto or DeleteVideo. One field serves both delete
        /// constructors.
        /// </summary>
        PhotoVideo _photo;

        /// <summary>
        /// Every other constructor chains here through this(). So the list, detail and execute
        /// request start as empty objects rather than null, and the close icon and the local-save
        /// note are always set.
        /// </summary>
        public ConfirmPopup()
        {
            // The named XAML controls are null until InitializeComponent runs, so it must come
            // before any control is touched here or in the chaining constructors.
            InitializeComponent();
            List = new List<ObjectDetail>();
            objectDetail = new ObjectDetail();
            requestExecute = new ExecuteMethodRequest();
            // Loaded from an embedded resource, so the string must match the manifest resource
            // name in the assembly.
            imageClose.Source = ImageSource.FromResource("EltaNia.Images.minimize.png");
            // Only the media save constructor explicitly makes this label visible, so the note
            // normally appears only when a record is being saved.
            labelSaveContent.Text = "In caso di scarsa connettività i dati saranno archiviati temporaneamente sul dispositivo";
        }

        /// <summary>
        /// Single-button variant. Delete is hidden, so only Confirm can run the action key.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton)
            : this()
        {
            // Any exception while setting the labels is logged, and the popup still opens with
            // whatever had been set before the failure.
            try
            {
                labelTitle.Text = title;
                labelText.Text = text;
                buttonConfirm.Text = confirmButton;
                buttonDelete.IsVisible = false;
                IdObject = id;
            }
            catch (Exception ex)
            {
                // The user falls back to an empty UserClient, so logging still works before anyone
                // has logged in.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "ConfirmPopup(string id, string title, string text, string confirmButton)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Two-button variant with no context objects. It suits keys whose work needs nothing
        /// beyond the fields filled by the default constructor.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton)
            : this()
        {
            try
            {
                // loadRecordFromLocal set here means SaveRecord will not pop the modal after a
                // successful save.
                loadRecordFromLocal = true;
                labelTitle.Text = title;
                labelText.Text = text;
                buttonConfirm.Text = confirmButton;
                buttonDelete.Text = deleteButton;
                IdObject = id;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Single-button variant that keeps the host page. Actions such as SavePosition,
        /// AbilityContent or CantModify use it when they run.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton, MainPage mainPage)
            : this()
        {
            try
            {
                loadRecordFromLocal = true;
                labelTitle.Text = title;
                labelText.Text = text;
                buttonConfirm.Text = confirmButton;
                buttonDelete.IsVisible = false;
                this.mainPage = mainPage;
                IdObject = id;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "ConfirmPopup(string id, string title, string text, string confirmButton, MainPage mainPage)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Two-button variant with the host page and an undo flag. The Undo key reads the flag, and
        /// the keys that touch IsPopupOpen read the page.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, MainPage main, bool undo = false)
            : this()
        {
            try
            {
                labelTitle.Text = title;
                labelText.Text = text;
                buttonConfirm.Text = confirmButton;
                buttonDelete.Text = deleteButton;
                mainPage = main;
                this.undo = undo;
                IdObject = id;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Variant for deleting a saved record. Null list, detail or layout arguments are replaced
        /// with empty objects, while the page and card are stored as given.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, List<ObjectDetail> list, ObjectDetail objectDetail, ListObjectSaved listObjectSaved, StackLayout stackNoResult, RecordCardView recordCardView)
            : this()
        {
            try
            {
                labelTitle.Text = title;
                labelText.Text = text;
                buttonConfirm.Text = confirmButton;
                buttonDelete.Text = deleteButton;
                List = list ?? new List<ObjectDetail>();
                this.objectDetail = objectDetail ?? new ObjectDetail();
                this.stackNoResult = stackNoResult ?? new StackLayout();
                listObjectSavedPage = listObjectSaved;
                _recordCardView = recordCardView;
                IdObject = id;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, List<ObjectDetail> list, ObjectDetail objectDetail, ListView listViewSavedObject)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Variant used to save a record with its media and consents. It has no try block, so an
        /// exception here reaches the caller that creates the popup.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, SliderPhotoView sliderPhoto, ObjectDetail currentObject, ListObjectSaved listObjectSavedPage, bool isEditing, AudioView audio, SliderVideoView video)
            : this()
        {
            // Title, text and button labels come first, as in every variant, before the GDPR rows
            // are laid out.
            labelTitle.Text = title;
            labelText.Text = text;
            buttonConfirm.Text = confirmButton;
            buttonDelete.Text = deleteButton;
            labelSaveContent.IsVisible = true;
            // Null media views are replaced with empty ones so the save path can read their lists
            // without null checks.
            SliderPhotoView = sliderPhoto ?? new SliderPhotoView(false, null, null);
            SliderVideoView = video ?? new SliderVideoView(false, null, null);
            this.currentObject = currentObject ?? new ObjectDetail();
            this.listObjectSavedPage = listObjectSavedPage;
            this.isEditing = isEditing;
            audioView = audio ?? new AudioView(null, null);
            IdObject = id;
            // The consent block and the policy link are shown only when the app defines at least
            // one GDPR entry. The link also needs a non-empty URL.
            if (Session.AppContent.GDPR != null && Session.AppContent.GDPR.ListGdpr.Count > 0)
            {
                stackGDPR.IsVisible = true;
                if (!string.IsNullOrEmpty(Session.AppContent.GDPR.LinkUrlGdpr))
                {
                    labelUrlGDPR.Text = Session.AppContent.GDPR.TextUrlGdpr;
                    labelUrlGDPR.IsVisible = true;
                }
            }
            // The else branch runs both when editing and when the app has no GDPR configuration.
            // In the second case it shows whatever consents the record already carries.
            if (!isEditing && Session.AppContent.GDPR != null)
            {
                // Only the first three GDPR entries get a switch, because the layout holds exactly
                // three rows. Further entries are not shown.
                var count = 1;
                foreach (GDPRRecord gdpr in Session.AppContent.GDPR.ListGdpr)
                {
                    switch (count)
                    {
                        case 1:
                            switchGDPR1.IsVisible = true;
                            labelGDPR1.IsVisible = true;
                            // A mandatory consent gets a "(*) " prefix. For example, a mandatory
                            // entry with text "Privacy" shows "(*) Privacy".
                            labelGDPR1.Text = (gdpr.Mandatory ? "(*) " : string.Empty) + gdpr.Text;
                            break;
                        case 2:
                            switchGDPR2.IsVisible = true;
                            labelGDPR2.IsVisible = true;
                            labelGDPR2.Text = (gdpr.Mandatory ? "(*) " : string.Empty) + gdpr.Text;
                            break;
                        case 3:
                            switchGDPR3.IsVisible = true;
                            labelGDPR3.IsVisible = true;
                            labelGDPR3.Text = (gdpr.Mandatory ? "(*) " : string.Empty) + gdpr.Text;
                            break;
                        default:
                            break;
                    }
                    count++;
                }
                // When any consent is mandatory, Confirm starts disabled. GDPRToggled re-enables
                // it only when every mandatory switch is on.
                if (Session.AppContent.GDPR.ListGdpr.Any(x => x.Mandatory))
                {
                    buttonConfirm.IsEnabled = false;
                }
            }
            else
            {
                // When editing, the consents stored on the record are shown with their saved
                // values. They carry no mandatory marker, and Confirm is not disabled here.
                if (this.currentObject.ListGDPRDetail.Count > 0)
                {
                    var count = 1;
                    foreach (GDPRDetailObject gdpr in this.currentObject.ListGDPRDetail)
                    {
                        switch (count)
                        {
                            case 1:
                                switchGDPR1.IsVisible = true;
                                labelGDPR1.IsVisible = true;
                                labelGDPR1.Text = gdpr.Text;
                                // The switch starts at the value stored on the record, so saving
                                // without touching it keeps the earlier consent.
                                switchGDPR1.IsToggled = gdpr.Value;
                                break;
                            case 2:
                                switchGDPR2.IsVisible = true;
                                labelGDPR2.IsVisible = true;
                                labelGDPR2.Text = gdpr.Text;
                                switchGDPR2.IsToggled = gdpr.Value;
                                break;
                            case 3:
                                switchGDPR3.IsVisible = true;
                                labelGDPR3.IsVisible = true;
                                labelGDPR3.Text = gdpr.Text;
                                switchGDPR3.IsToggled = gdpr.Value;
                                break;
                            default:
                                break;
                        }
                        count++;
                    }
                }
            }
        }
        /// <summary>
        /// Variant for deleting one recorded clip. The path and the view are stored for the
        /// DeleteAudio key.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, string path, AudioView audioView)
            : this()
        {
            try
            {
                labelTitle.Text = title;
                labelText.Text = text;
                buttonConfirm.Text = confirmButton;
                buttonDelete.Text = deleteButton;
                this.audioView = audioView;
                pathAudioToDelete = path;
                IdObject = id;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, string path, AudioView audioView)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Variant for running a method. The request and host page are kept for ButtonExecute;
        /// Cancel on that key only restores the page background.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, ExecuteMethodRequest request, BaseUIObject obj, MainPage main)
            : this()
        {
            try
            {
                labelTitle.Text = title;
                labelText.Text = text;
                buttonConfirm.Text = confirmButton;
                buttonDelete.Text = deleteButton;
                requestExecute = request;
                objExecute = obj;
                mainPage = main;
                IdObject = id;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, ExecuteMethodRequest path, BaseUIObject obj, MainPage main)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Variant with a visible close icon, used for position loading. Unlike other variants,
        /// currentObject is stored without a null replacement.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, ObjectDetail currentObject, bool loadPosition = false, MainPage mainPage = null)
            : this()
        {
            try
            {
                // The close icon gives a third way out that runs neither button's action key.
                stackClose.IsVisible = true;
                // In this variant the content moves to row 1, so the close icon sits alone in row
                // 0 at the top right.
                Grid.SetRow(stackContent, 1);
                // A right margin of 10 keeps the content clear of the popup edge now that it sits
                // below the close row.
                stackContent.Margin = new Thickness(0, 0, 10, 0);
                labelTitle.Text = title;
                labelText.Text = text;
                buttonConfirm.Text = confirmButton;
                buttonDelete.Text = deleteButton;
                this.currentObject = currentObject;
                this.loadPosition = loadPosition;
                this.mainPage = mainPage;
                IdObject = id;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, ObjectDetail currentObject, bool loadPosition = false)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Registration variant. It stores the request and the page to re-enable, and marks the
        /// flow as a company sign-up when isCompany is true.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, bool isCompany, RegisterAccountRequest request, RegistrationPage registrationPage)
            : this()
        {
            try
            {
                loadRecordFromLocal = true;
                labelTitle.Text = title;
                labelText.Text = text;
                buttonConfirm.Text = confirmButton;
                buttonDelete.Text = deleteButton;
                registerAccountRequest = request;
                this.registrationPage = registrationPage;
                isCompanyRegistration = isCompany;
                IdObject = id;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Variant that keeps only the saved-records page, for keys such as CloseFilter that act on
        /// that page.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, ListObjectSaved listObjectSaved)
            : this()
        {
            try
            {
                loadRecordFromLocal = true;
                labelTitle.Text = title;
                labelText.Text = text;
                buttonConfirm.Text = confirmButton;
                buttonDelete.Text = deleteButton;
                IdObject = id;
                listObjectSavedPage = listObjectSaved;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, ListObjectSaved listObjectSaved)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Variant for deleting one photo. The item is kept in _photo and passed to the slider's
        /// DeletePhoto on Confirm.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, SliderPhotoView sliderPhotoView, PhotoVideo currentPhoto)
            : this()
        {
            labelTitle.Text = title;
            labelText.Text = text;
            buttonConfirm.Text = confirmButton;
            buttonDelete.Text = deleteButton;
            IdObject = id;
            SliderPhotoView = sliderPhotoView;
            _photo = currentPhoto;
        }

        /// <summary>
        /// Variant for deleting one video. It reuses the _photo field, which DeleteVideo then
        /// receives.
        /// </summary>
        public ConfirmPopup(string id, string title, string text, string confirmButton, string deleteButton, SliderVideoView sliderVideoView, PhotoVideo currentVideo)
            : this()
        {
            labelTitle.Text = title;
            labelText.Text = text;
            buttonConfirm.Text = confirmButton;
            buttonDelete.Text = deleteButton;
            IdObject = id;
            SliderVideoView = sliderVideoView;
            _photo = currentVideo;
        }

        /// <summary>
        /// Runs the work for the action key in IdObject. Every branch that finishes closes this
        /// popup, or all popups. An unknown key falls to default and only closes. If anything
        /// throws, the popup stays open with its buttons re-enabled.
        /// </summary>
        async void OnConfirmClicked(object sender, EventArgs e)
        {
            try
            {
                // Both buttons are disabled while an awaited action runs, so a second tap cannot
                // start the action twice. The finally block restores them on every path.
                buttonConfirm.IsEnabled = false;
                buttonDelete.IsEnabled = false;
                Indicator.IsVisible = true;
                Indicator.IsRunning = true;
                // Keys are matched as exact, case-sensitive strings, so a misspelled key silently
                // takes the default branch.
                switch (IdObject)
                {
                    // The record is removed from the page's list and its card from the page only
                    // after the deletion has succeeded, locally or on the server.
                    case "DeleteSavedObject":
                        // Offline records live only in SQLite and are deleted locally without a
                        // network call. Server records need internet and a valid service reply.
                        if (objectDetail.IsOffline)
                        {
                            // Offline records are addressed by their local integer id, not by
                            // RowKey.
                            SqlLiteService.GetInstance.DeleteRecord(objectDetail.IdRecordOffline);
                            List.Remove(objectDetail);
                            DependencyService.Get<IGetToast>().GetToast("Record eliminato con successo");
                            listObjectSavedPage.DeleteRecord(_recordCardView);
                        }
                        else
                        {
                            // The server delete is attempted only when the record is still in the
                            // page's list, matched by RowKey.
                            if (List.Any(x => x.RowKey.Equals(objectDetail.RowKey)))
                            {
                                // Connectivity is checked only here, because the offline branch
                                // above works without a network.
                                if (Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                                {
                                    DependencyService.Get<IGetToast>().GetToast(NotificationHelper.NO_INTERNET_CONNECTION);
                                    await Navigation.PopPopupAsync();
                                    return;
                                }
                                // The server identifies the saved content by the app's Guid
                                // together with the record's RowKey.
                                var request = new DeleteUserAppSaveRequest(Session.AppWithValues.App.Guid, objectDetail.RowKey);
                                // SendData returns the raw JSON reply. An empty string is treated
                                // as a transport failure and reported with the generic retry
                                // toast.
                                var json = await ServiceClient.SendData("DataWS/DeleteUserAppSave", request, Navigation);
                                if (!string.IsNullOrEmpty(json))
                                {
                                    var wsResult = JsonConvert.DeserializeObject<WSResponse>(json);
                                    // IsValid separates an accepted delete from a refusal. A
                                    // refusal shows the server's own message and leaves the list
                                    // untouched.
                                    if (wsResult.IsValid)
                                    {
                                        List.Remove(objectDetail);
                                        DependencyService.Get<IGetToast>().GetToast("Record eliminato con successo");
                                        listObjectSavedPage.DeleteRecord(_recordCardView);
                                    }
                                    else
                                    {
                                        DependencyService.Get<IGetToast>().GetToast(wsResult.RequestRefusedInfo.Message);
                                    }
                                }
                                else
                                {
                                    DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare");
                                }
                            }
                        }
                        // The delay and close run on every outcome of this branch, including the
                        // case where the RowKey was not in the list and nothing was deleted.
                        await Session.DelayForIOS();
                        await Navigation.PopPopupAsync();
                        break;
                    // Saves the form state as a record. Online mode sends it to the service with a
                    // local fallback; offline mode writes it straight to SQLite.
                    case "SaveObject":
                        // The whole page model is serialized, and this JSON becomes the record's
                        // content that a later load restores.
                        var pagesJson = JsonConvert.SerializeObject(Session.Pages);
                        // The positions given here are replaced right after, so the record ends up
                        // holding the positions collected in the session.
                        var obj = new SavedObject(DateTime.Now, GetPrimaryObjectDescription(Session.Pages.PrimaryObject, Session.Pages.Objects), pagesJson, currentObject.Object.Position, Session.User.Username);
                        // An edit keeps the record's rowKey so both the server and the local cache
                        // update the same record. A new record gets a fresh Guid.
                        var rowKey = isEditing ? currentObject.RowKey : Guid.NewGuid().ToString();
                        // The same session list instance is assigned to both the saved object and
                        // the current object. Session.ListPosition is then replaced with a new
                        // list below, so the saved record keeps the old one.
                        obj.Position = Session.ListPosition;
                        currentObject.Object.Position = Session.ListPosition;
                        var profiles = Connectivity.ConnectionProfiles;
                        var current = Connectivity.NetworkAccess;
                        // In online mode, a missing internet connection closes the popup without
                        // saving anything.
                        if (Session.CheckSaveRecordOnline())
                        {
                            if (Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                            {
                                DependencyService.Get<IGetToast>().GetToast(NotificationHelper.NO_INTERNET_CONNECTION);
                                await Navigation.PopPopupAsync();
                                return;
                            }
                            // Missing media views are replaced with empty ones so that
                            // SaveRecord always receives non-null lists.
                            if (SliderPhotoView == null)
                            {
                                SliderPhotoView = new SliderPhotoView(false, null, null);
                            }
                            if (SliderVideoView == null)
                            {
                                SliderVideoView = new SliderVideoView(false, null, null);
                            }
                            if (audioView == null)
                            {
                                audioView = new AudioView(null, null);
                            }
                            // Online, the record goes to the server at once; SaveRecord keeps it on
                            // the phone only when the server does not take it.
                            await SaveRecord(isEditing, JsonConvert.SerializeObject(obj), rowKey, SliderPhotoView.ListPhotoToAdd, SliderPhotoView.ListPhoto, SliderPhotoView.ListPhotoToUpdate, SliderVideoView.ListVideoToUpdate, audioView.ListPathToAdd, audioView.ListPath, SliderVideoView.ListVideoToAdd, SliderVideoView.ListVideo, listObjectSavedPage, loadRecordFromLocal, Navigation, blockNavigation: false, switchGDPR1.IsToggled, switchGDPR2.IsToggled, switchGDPR3.IsToggled, currentObject.ListGDPRDetail, currentObject.StateId, currentObject.StateDescription);
                        }
                        else
                        {
                            // Offline, the media views are used as they are. This relies on the
                            // media constructor having already replaced null views with empty
                            // ones.
                            SaveLocalRecord(isEditing, obj, rowKey, SliderPhotoView.ListPhotoToAdd, SliderPhotoView.ListPhoto, SliderPhotoView.ListPhotoToUpdate, SliderVideoView.ListVideoToUpdate, audioView.ListPathToAdd, audioView.ListPath, SliderVideoView.ListVideoToAdd, SliderVideoView.ListVideo, listObjectSavedPage, Navigation, blockNavigation: false, switchGDPR1.IsToggled, switchGDPR2.IsToggled, switchGDPR3.IsToggled, currentObject.ListGDPRDetail, currentObject.StateId, currentObject.StateDescription);
                        }
                        if (listObjectSavedPage != null)
                        {
                            // Called with null arguments only to make the page refresh its state
                            // after the save.
                            listObjectSavedPage.OnConnectivityChanged(null, null);
                        }
                        // Collected positions are cleared after the save, so the next record
                        // starts with none.
                        Session.ListPosition = new List<PositionObject>();
                        await Navigation.PopPopupAsync();
                        break;
                    case "CancelObject":
                        // True tells subscribers to cancel; the delete button sends false for the
                        // same message.
                        MessagingCenter.Send<object, bool>(this, NotificationHelper.CANCEL_OBJECT, true);
                        await Navigation.PopPopupAsync();
                        break;
                    // Stores the device's current position on the record's position list, then
                    // flags the main page as modified so it shows unsaved changes.
                    case "SavePosition":
                        await Session.GetCurrentPosition(currentObject.Object.Position);
                        if (mainPage != null)
                        {
                            mainPage.SetLabelModifiedVisiblity(true);
                        }
                        await Navigation.PopPopupAsync();
                        break;
                    // The file is deleted from disk before the list entries are removed. A path
                    // that is already gone still drops its entries.
                    case "DeleteAudio":
                        if (File.Exists(pathAudioToDelete))
                        {
                            File.Delete(pathAudioToDelete);
                        }
                        if (audioView.ListPath.Any(x => x.Uri.Equals(pathAudioToDelete)))
                        {
                            // When no match is found, Remove gets a new empty object and removes
                            // nothing.
                            audioView.ListPath.Remove(audioView.ListPath.Where(x => x.Uri.Equals(pathAudioToDelete)).FirstOrDefault() ?? new UriObject());
                        }
                        if (audioView.ListPathToAdd.Any(x => x.Uri.Equals(pathAudioToDelete)))
                        {
                            audioView.ListPathToAdd.Remove(audioView.ListPathToAdd.Where(x => x.Uri.Equals(pathAudioToDelete)).FirstOrDefault() ?? new UriObject());
                        }
                        // The recorder index is decremented once per deleted clip, whether or not
                        // the file or list entries existed.
                        audioView.IndexRecorder--;
                        // The grid is redrawn from the updated lists so the removed clip
                        // disappears at once.
                        audioView.RefreshGridAudio();
                        await Navigation.PopPopupAsync();
                        break;
                    // Resends every record cached for this app and user, one at a time, then opens
                    // the saved list.
                    case "LoadSavedRecord":
                        if (Connectivity.NetworkAccess != Xamarin.Essentials.NetworkAccess.Internet)
                        {
                            DependencyService.Get<IGetToast>().GetToast(NotificationHelper.NO_INTERNET_CONNECTION);
                            // With no connection, the saved list opens in offline mode instead of
                            // resending.
                            await Navigation.PushModalAsync(new ListObjectSaved(isGoingOnline: false));
                            await Navigation.PopPopupAsync();
                            return;
                        }
                        // Only rows for the current app Guid and user Guid are returned, so other
                        // users' cached records are never sent.
                        var list = SqlLiteService.GetInstance.SelectRecords(Session.AppWithValues.App.Guid, Session.User.Guid);
                        foreach (var record in list)
                        {
                            // Media lists are stored as JSON on the row. Only entries not yet
                            // online are loaded from disk and sent.
                            var listPhotos = JsonConvert.DeserializeObject<List<LocalMedia>>(record.ListPhoto);
                            var listPhotoToAdd = new List<PhotoVideoToSend>();
                            foreach (var photo in listPhotos)
                            {
                                if (!photo.IsOnline)
                                {
                                    // The whole file is read into memory. A missing file throws;
                                    // the outer catch logs it and ends the loop, so later records
                                    // are not sent and the popup stays open.
                                    var bytes = File.ReadAllBytes(photo.Path);
                                    // The path goes along with the stream so the upload and the
                                    // FileDescription can use its file name.
                                    listPhotoToAdd.Add(new PhotoVideoToSend(new MemoryStream(bytes), photo.Path, photo.Description));
                                }
                            }
                            // Update lists may be stored as empty strings. Those become empty
                            // lists instead of going to the deserializer.
                            var listPhotoUpdate = string.IsNullOrEmpty(record.ListPhotoUpdate) ? new List<FileDescription>() : JsonConvert.DeserializeObject<List<FileDescription>>(record.ListPhotoUpdate);
                            var listVideoUpdate = string.IsNullOrEmpty(record.ListVideoUpdate) ? new List<FileDescription>() : JsonConvert.DeserializeObject<List<FileDescription>>(record.ListVideoUpdate);
                            // Audio is sent by path rather than as bytes, because SaveRecord
                            // passes only the Uri of each clip to the upload.
                            var listAudios = JsonConvert.DeserializeObject<List<LocalMedia>>(record.ListAudio);
                            var listAudioToAdd = new List<UriObject>();
                            foreach (var audio in listAudios)
                            {
                                if (!audio.IsOnline)
                                {
                                    // Timestamp and online flag are carried over so a failed
                                    // resend stores the clip with the same metadata.
                                    listAudioToAdd.Add(new UriObject(audio.Path, audio.Timestamp, string.Empty, audio.IsOnline));
                                }
                            }
                            var listVideos = JsonConvert.DeserializeObject<List<LocalMedia>>(record.ListVideo);
                            var listVideosToAdd = new List<PhotoVideoToSend>();
                            foreach (var video in listVideos)
                            {
                                if (!video.IsOnline)
                                {
                                    var bytes = File.ReadAllBytes(video.Path);
                                    listVideosToAdd.Add(new PhotoVideoToSend(new MemoryStream(bytes), video.Path, video.Description));
                                }
                            }
                            var listGdpr = JsonConvert.DeserializeObject<List<GDPRDetailObject>>(record.ListGdpr);
                            // Every cached record is resent as an edit under its stored rowKey, with
                            // its online media as references and its state, which a refused resend
                            // keeps on the phone. blockNavigation and loadRecordFromLocal stop
                            // SaveRecord from popping the modal once per record inside this loop.
                            var isSaved = await SaveRecord(true, record.JsonContent, record.RowKey, listPhotoToAdd, listPhotos.Where(x => x.IsOnline).Select(x => new EltaNia.Model.PhotoVideo(x.Path, true, x.Description, true)).ToList(), listPhotoUpdate, listVideoUpdate, listAudioToAdd, listAudios.Where(x => x.IsOnline).Select(x => new UriObject(x.Path, x.Timestamp, string.Empty, true)).ToList(), listVideosToAdd, listVideos.Where(x => x.IsOnline).Select(x => new EltaNia.Model.PhotoVideo(x.Path, true, x.Description, true)).ToList(), listObjectSavedPage, loadRecordFromLocal, Navigation, blockNavigation: true, record.GDPR1, record.GDPR2, record.GDPR3, listGdpr, record.StateId, record.StateDescription);
                            // isSaved is true only when the service returned a valid reply.
                            if (isSaved)
                            {
                                // The local row is deleted only after the server accepts it. On
                                // failure, SaveRecord has already re-upserted the row under the
                                // same rowKey, so it stays cached.
                                SqlLiteService.GetInstance.DeleteRecord(Convert.ToInt32(record.Id));
                            }
                            else
                            {
                                // The delay after the error toast is taken once per failed record
                                // before the next one starts.
                                DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore.");
                                await Session.DelayForIOS();
                            }
                        }
                        // After resending, the saved list opens in online mode whether or not
                        // every record succeeded.
                        await Navigation.PushModalAsync(new ListObjectSaved(isGoingOnline: true));
                        await Navigation.PopPopupAsync();
                        break;
                    // Registers an account. For a company it first asks whether the VAT number
                    // exists and sends that answer in CompanyExist.
                    case "RegisterUser":
                        var existsCompany = false;
                        if (isCompanyRegistration)
                        {
                            // A null VAT number is sent as an empty string, so the check request
                            // always carries a value.
                            var requestCheck = new CheckCompanyExistRequest();
                            requestCheck.CompanyVAT = registerAccountRequest.CompanyVAT ?? string.Empty;
                            string check = await ServiceClient.SendData("AuthWS/CheckCompanyExist", requestCheck, Navigation, true);
                            if (!string.IsNullOrEmpty(check))
                            {
                                WSResponse wsDataCheck = JsonConvert.DeserializeObject<WSResponse>(check);
                                if (wsDataCheck.IsValid)
                                {
                                    // The first ListData item is parsed as a bool. A value that
                                    // does not parse leaves existsCompany false.
                                    bool.TryParse(wsDataCheck.RequestAcceptedInfo.ListData.FirstOrDefault<object>().ToString() ?? string.Empty, out existsCompany);
                                }
                                else
                                {
                                    DependencyService.Get<IGetToast>().GetToast(wsDataCheck.RequestRefusedInfo.Message);
                                }
                            }
                            else
                            {
                                DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare");
                            }
                        }
                        // existsCompany stays false for private registrations, and also when the
                        // company check failed.
                        registerAccountRequest.CompanyExist = existsCompany;
                        // The registration is sent even when the company check failed, with
                        // CompanyExist left false.
                        var registerJson = await ServiceClient.SendData("AuthWS/RegisterAccount", registerAccountRequest, Navigation, true);
                        if (!string.IsNullOrEmpty(registerJson))
                        {
                            WSResponse wsData = JsonConvert.DeserializeObject<WSResponse>(registerJson);
                            if (wsData.IsValid)
                            {
                                DependencyService.Get<IGetToast>().GetToast("Registrazione avvenuta con successo");
                                await Session.DelayForIOS();
                                // On success the registration modal is closed first, then this
                                // popup.
                                await Navigation.PopModalAsync();
                                await Navigation.PopPopupAsync();
                            }
                            else
                            {
                                // Refused or failed registrations close only this popup, so the
                                // registration page stays open for corrections.
                                DependencyService.Get<IGetToast>().GetToast(wsData.RequestRefusedInfo.Message);
                                await Session.DelayForIOS();
                                await Navigation.PopPopupAsync();
                            }
                        }
                        else
                        {
                            DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare");
                            await Session.DelayForIOS();
                            await Navigation.PopPopupAsync();
                        }
                        break;
                    // ExecuteDLL receives the stored request, host page and navigation, and the
                    // popup closes after it finishes.
                    case "ButtonExecute":
                        await ObjectCreater.ExecuteDLL(requestExecute, mainPage, Navigation);
                        await Navigation.PopPopupAsync();
                        break;
                    // Confirm puts the main page into edit mode, and the page's popup flag is
                    // cleared so it can open another popup.
                    case "AbilityContent":
                        if (mainPage != null)
                        {
                            mainPage.OnEditTapped(null, null);
                            // Both buttons clear IsPopupOpen for this key, so the flag is reset
                            // whichever way the popup is answered.
                            mainPage.IsPopupOpen = false;
                        }
                        await Navigation.PopPopupAsync();
                        break;
                    // Acknowledgement only: Confirm and Cancel both just clear the page's popup
                    // flag and close.
                    case "CantModify":
                        if (mainPage != null)
                        {
                            mainPage.IsPopupOpen = false;
                        }
                        await Navigation.PopPopupAsync();
                        break;
                    // MainPage.Undo runs only when the constructor received undo set to true. The
                    // popup flag is cleared either way.
                    case "Undo":
                        if (mainPage != null)
                        {
                            if (undo)
                            {
                                mainPage.Undo();
                            }
                            mainPage.IsPopupOpen = false;
                        }
                        await Navigation.PopPopupAsync();
                        break;
                    case "ContemporaryLogin":
                        // Logout runs before MainPage is replaced, so it still uses this page's
                        // navigation stack. All popups are closed last.
                        await Session.LogoutAsync(Navigation);
                        // Replacing MainPage drops the previous navigation stack, so the app
                        // restarts at the login page.
                        Application.Current.MainPage = new LoginPage();
                        // Resetting the flag lets a later concurrent-login check show this popup
                        // again.
                        Session.ContemporaryLogin = false;
                        await Navigation.PopAllPopupAsync();
                        break;
                    // Confirm applies the filter the user chose and Cancel resets it, both on the
                    // saved-records page.
                    case "CloseFilter":
                        listObjectSavedPage.ApplyFilter();
                        await Navigation.PopPopupAsync();
                        break;
                    // PopAllPopupAsync closes this popup and any popups beneath it in one step.
                    case "ConfirmCloseNotification":
                        await Navigation.PopAllPopupAsync();
                        break;
                    // Same order as ContemporaryLogin, except the concurrent-login flag is left
                    // untouched.
                    case "LogOut":
                        await Session.LogoutAsync(Navigation);
                        Application.Current.MainPage = new LoginPage();
                        await Navigation.PopAllPopupAsync();
                        break;
                    // The slider removes the item stored in _photo. Its lists are shared with the
                    // save path only through the slider itself.
                    case "DeletePhoto":
                        SliderPhotoView.DeletePhoto(_photo);
                        await Navigation.PopPopupAsync();
                        break;
                    case "DeleteVideo":
                        SliderVideoView.DeleteVideo(_photo);
                        await Navigation.PopPopupAsync();
                        break;
                    // Keys with no case of their own, such as a plain notice, just close the
                    // popup.
                    default:
                        await Navigation.PopPopupAsync();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logged only. The popup is not closed here, so the finally block leaves it open
                // with working buttons.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "OnConfirmClicked", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                // Confirm is re-enabled here even when mandatory consent switches are off. The
                // popup usually closes first, but after an exception it stays open with Confirm
                // active.
                buttonConfirm.IsEnabled = true;
                buttonDelete.IsEnabled = true;
                Indicator.IsVisible = false;
                Indicator.IsRunning = false;
                // The registration page is re-enabled after every confirm outcome, including
                // errors.
                if (registrationPage != null)
                {
                    registrationPage.EnableComponent();
                }
            }
        }
        /// <summary>
        /// Runs the cancel or alternate action for the same key. Keys without a case here, such as
        /// DeleteSavedObject or SaveObject, only close the popup.
        /// </summary>
        async void OnDeleteClicked(object sender, EventArgs e)
        {
            try
            {
                buttonConfirm.IsEnabled = false;
                buttonDelete.IsEnabled = false;
                Indicator.IsVisible = true;
                Indicator.IsRunning = true;
                switch (IdObject)
                {
                    case "CancelObject":
                        // Sends false so subscribers of CANCEL_OBJECT can tell a cancel from a
                        // confirm.
                        MessagingCenter.Send<object, bool>(this, NotificationHelper.CANCEL_OBJECT, false);
                        await Navigation.PopPopupAsync();
                        break;
                    case "SavePosition":
                        // With no saved positions the popup stays open and shows a toast. One
                        // position loads directly. Several positions open a chooser on top of this
                        // popup.
                        if (currentObject.Object.Position == null || currentObject.Object.Position.Count == 0)
                        {
                            DependencyService.Get<IGetToast>().GetToast("Nessuna posizione disponibile");
                            // This break skips closing, so the popup stays open and the finally
                            // block re-enables both buttons.
                            break;
                        }
                        if (currentObject.Object.Position.Count == 1)
                        {
                            // With exactly one position, FirstOrDefault only falls back to an
                            // empty PositionObject if that single entry is null.
                            await Session.LoadPosition(currentObject.Object.Position.FirstOrDefault() ?? new PositionObject());
                            await Navigation.PopPopupAsync();
                            break;
                        }
                        // The chooser opens on top, and this popup is not closed, so it stays
                        // underneath the chooser.
                        await Navigation.PushPopupAsync(new LoadPositionPopup(currentObject.Object.Position));
                        break;
                    // Cancel opens the saved list in online mode without resending anything. The
                    // cached rows stay in SQLite.
                    case "LoadSavedRecord":
                        await Navigation.PushModalAsync(new ListObjectSaved(isGoingOnline: true));
                        await Navigation.PopPopupAsync();
                        break;
                    case "RegisterUser":
                        // The registration page is re-enabled so the user can edit and submit
                        // again.
                        if (registrationPage != null)
                        {
                            registrationPage.EnableComponent();
                        }
                        await Navigation.PopPopupAsync();
                        break;
                    case "ButtonExecute":
                        if (mainPage != null)
                        {
                            // HideBackground with false restores the main page background that was
                            // hidden while the execute prompt was open.
                            mainPage.HideBackground(false);
                        }
                        await Navigation.PopPopupAsync();
                        break;
                    case "AbilityContent":
                        if (mainPage != null)
                        {
                            mainPage.IsPopupOpen = false;
                        }
                        await Navigation.PopPopupAsync();
                        break;
                    case "CantModify":
                        if (mainPage != null)
                        {
                            mainPage.IsPopupOpen = false;
                        }
                        await Navigation.PopPopupAsync();
                        break;
                    case "CloseFilter":
                        // Clears the filter on the saved-records page. Like ApplyFilter, it needs
                        // a constructor that set the page.
                        listObjectSavedPage.ResetFilter();
                        await Navigation.PopPopupAsync();
                        break;
                    case "Undo":
                        if (mainPage != null)
                        {
                            mainPage.IsPopupOpen = false;
                        }
                        await Navigation.PopPopupAsync();
                        break;
                    // Keys without a specific cancel action close the popup with no other effect.
                    default:
                        await Navigation.PopPopupAsync();
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "OnDeleteClicked", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
            finally
            {
                buttonConfirm.IsEnabled = true;
                buttonDelete.IsEnabled = true;
                Indicator.IsVisible = false;
                Indicator.IsRunning = false;
            }
        }
        /// <summary>
        /// The handler is empty, so a background tap runs no action key and changes no state here.
        /// </summary>
        private void PopupPage_BackgroundClicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sends a record and its media to the service and returns true only when the reply is
        /// valid. On an empty reply, a refusal or an exception it caches the record locally through
        /// SaveLocalRecord and returns false. Both SaveObject and LoadSavedRecord call it.
        /// </summary>
        public static async Task<bool> SaveRecord(bool isEditing, string jsonContent, string rowKey, List<PhotoVideoToSend> listPhotoToAdd, List<PhotoVideo> listPhoto, List<FileDescription> listPhotoToUpdate, List<FileDescription> listVideoToUpdate, List<UriObject> listAudioToAdd, List<UriObject> listAudio, List<PhotoVideoToSend> listVideoToAdd, List<PhotoVideo> listVideo, ListObjectSaved listObjectSavedPage, bool loadRecordFromLocal, INavigation Navigation, bool blockNavigation = false, bool gdpr1Checked = false, bool gdpr2Checked = false, bool gdpr3Checked = false, List<GDPRDetailObject> listGdpr = null, string stateId = "", string stateDescription = "", bool isManually = false)
        {
            try
            {
                // Holds the file name and description of each newly added photo. It is sent
                // alongside the upload so the server can pair each description with its file.
                List<FileDescription> listFileDesc = new List<FileDescription>();
                // listPhotoToAdd is enumerated without a null check. A null list throws here and
                // reaches the catch, which still caches the record locally.
                foreach (var photo in listPhotoToAdd)
                {
                    // Only the file name is sent. For example, a FilePath ending in
                    // "/photos/a.jpg" gives "a.jpg" paired with its description.
                    listFileDesc.Add(new FileDescription(Path.GetFileName(photo.FilePath), photo.Description));
                }
                var listGdprDetailObject = new List<GDPRDetailObject>();
                if (listGdpr == null)
                {
                    listGdpr = new List<GDPRDetailObject>();
                }
                // A new record builds its consents from the app's current GDPR texts. An edit
                // keeps the texts stored on the record and takes only the new switch values.
                if (isEditing)
                {
                    listGdprDetailObject = GetGDPRList(isEditing, gdpr1Checked, gdpr2Checked, gdpr3Checked, listGdpr);
                }
                else
                {
                    listGdprDetailObject = GetGDPRList(false, gdpr1Checked, gdpr2Checked, gdpr3Checked, new List<GDPRDetailObject>());
                }
                // The request carries the app Guid, the record JSON, the object name, the rowKey,
                // the new photo descriptions, the photo updates, the three switch values and the
                // built consent list.
                var saveContentRequest = new SaveContentRequest(Session.AppWithValues.App.Guid, jsonContent, Session.OBJECT_NAME, rowKey, listFileDesc, listPhotoToUpdate ?? new List<FileDescription>(), gdpr1Checked, gdpr2Checked, gdpr3Checked, listGdprDetailObject);
                // Photos and videos are sent as streams and audio as paths. Null lists are
                // replaced with empty ones so the upload always gets three lists.
                var json = await ServiceClient.SendDataWithPhotoAudioAndVideo("DataWS/SaveOrUpdateContent", saveContentRequest, listPhotoToAdd ?? new List<PhotoVideoToSend>(), listVideoToAdd ?? new List<PhotoVideoToSend>(), (listAudioToAdd ?? new List<UriObject>()).Select(x => x.Uri).ToList(), Navigation, isManually);
                if (!string.IsNullOrEmpty(json))
                {
                    var response = JsonConvert.DeserializeObject<WSResponse>(json);
                    if (response.IsValid)
                    {
                        DependencyService.Get<IGetToast>().GetToast("Salvataggio effettuato");
                        if (listObjectSavedPage != null)
                        {
                            // The list page reloads so the saved record appears without a manual
                            // refresh.
                            listObjectSavedPage.InitializeList();
                        }
                        // When records are being resent from local storage, the caller owns
                        // navigation, so the modal is not popped here.
                        if (!loadRecordFromLocal)
                        {
                            await Navigation.PopModalAsync();
                        }
                        return true;
                    }
                    else
                    {
                        // A refusal without a message shows no toast; only the local-save toast
                        // appears after the fallback.
                        if (!string.IsNullOrEmpty(response.RequestRefusedInfo.Message))
                        {
                            DependencyService.Get<IGetToast>().GetToast(response.RequestRefusedInfo.Message);
                        }
                        // A refused save falls back to the local cache. jsonContent is expected to
                        // deserialize as a SavedObject.
                        SaveLocalRecord(isEditing, JsonConvert.DeserializeObject<SavedObject>(jsonContent), rowKey, listPhotoToAdd, listPhoto, listPhotoToUpdate, listVideoToUpdate, listAudioToAdd, listAudio, listVideoToAdd, listVideo, listObjectSavedPage, Navigation, blockNavigation, gdpr1Checked, gdpr2Checked, gdpr3Checked, listGdpr, stateId, stateDescription);
                    }
                }
                else
                {
                    // An empty reply from the service is treated as a failure and also falls back
                    // to the local cache.
                    SaveLocalRecord(isEditing, JsonConvert.DeserializeObject<SavedObject>(jsonContent), rowKey, listPhotoToAdd, listPhoto, listPhotoToUpdate, listVideoToUpdate, listAudioToAdd, listAudio, listVideoToAdd, listVideo, listObjectSavedPage, Navigation, blockNavigation, gdpr1Checked, gdpr2Checked, gdpr3Checked, listGdpr, stateId, stateDescription);
                }
                // Reached after either local fallback, so false always means the record is now
                // cached or caching was attempted.
                return false;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "SaveRecord(string jsonContent, string rowKey, INavigation view, List<MediaFile> listPhotoToAdd, List<string> listAudio, ListObjectSaved listObjectSavedPage, bool loadRecordFromLocal)", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                // Even on an exception the record is cached locally, so the data is not lost. This
                // path passes no state id or description, so they default to empty strings.
                SaveLocalRecord(isEditing, JsonConvert.DeserializeObject<SavedObject>(jsonContent), rowKey, listPhotoToAdd, listPhoto, listPhotoToUpdate, listVideoToUpdate, listAudioToAdd, listAudio, listVideoToAdd, listVideo, listObjectSavedPage, Navigation, blockNavigation, gdpr1Checked, gdpr2Checked, gdpr3Checked, listGdpr);
                // The fallback above has already run by this point, so the record is cached before
                // false is returned.
                return false;
            }
        }

        /// <summary>
        /// Builds the consent list to send or store, with at most three GDPRDetailObject entries
        /// keyed GDPR1 to GDPR3. Each entry carries its text, the matching switch value and a
        /// timestamp. For example, two configured entries with switches true and false give GDPR1
        /// true and GDPR2 false.
        /// </summary>
        private static List<GDPRDetailObject> GetGDPRList(bool isEditing, bool gdpr1Checked, bool gdpr2Checked, bool gdpr3Checked, List<GDPRDetailObject> listGdpr)
        {
            try
            {
                var listGdprDetailObject = new List<GDPRDetailObject>();
                // Positions map one to one onto the three switches: entry 1 becomes GDPR1, and so
                // on. Any entry beyond the third is ignored.
                if (!isEditing)
                {
                    var count = 1;
                    // For new records the texts come from the app configuration, and the passed
                    // list is ignored.
                    foreach (var gdpr in (Session.AppContent.GDPR ?? new GDPR()).ListGdpr)
                    {
                        if (count == 1)
                        {
                            // SpecifyKind only labels the local clock reading as Utc; it does not
                            // shift the value.
                            listGdprDetailObject.Add(new GDPRDetailObject("GDPR1", gdpr.Text, gdpr1Checked, string.Empty, DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc)));
                        }
                        else if (count == 2)
                        {
                            listGdprDetailObject.Add(new GDPRDetailObject("GDPR2", gdpr.Text, gdpr2Checked, string.Empty, DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc)));
                        }
                        else if (count == 3)
                        {
                            listGdprDetailObject.Add(new GDPRDetailObject("GDPR3", gdpr.Text, gdpr3Checked, string.Empty, DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc)));
                        }
                        count++;
                    }
                }
                else
                {
                    var count = 1;
                    // When editing, the texts come from the record's stored consents in their
                    // stored order.
                    foreach (var gdpr in listGdpr)
                    {
                        if (count == 1)
                        {
                            listGdprDetailObject.Add(new GDPRDetailObject("GDPR1", gdpr.Text, gdpr1Checked, string.Empty, DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc)));
                        }
                        else if (count == 2)
                        {
                            listGdprDetailObject.Add(new GDPRDetailObject("GDPR2", gdpr.Text, gdpr2Checked, string.Empty, DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc)));
                        }
                        else if (count == 3)
                        {
                            listGdprDetailObject.Add(new GDPRDetailObject("GDPR3", gdpr.Text, gdpr3Checked, string.Empty, DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc)));
                        }
                        count++;
                    }
                }
                // An empty configuration or stored list gives an empty result, so no consents are
                // sent.
                return listGdprDetailObject;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "GetGDPRList", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                // On an exception the record is saved with no consent entries rather than not
                // saved at all.
                return new List<GDPRDetailObject>();
            }
        }

        /// <summary>
        /// async void, so callers cannot await this method or see its exceptions. Everything before
        /// PopModalAsync runs synchronously, which means the SQLite row is already written when the
        /// call returns.
        /// </summary>
        private static async void SaveLocalRecord(bool isEditing, SavedObject obj, string rowKey, List<PhotoVideoToSend> listPhotoToAdd, List<PhotoVideo> listPhoto, List<FileDescription> listPhotoToUpdate, List<FileDescription> listVideoToUpdate, List<UriObject> listAudioToAdd, List<UriObject> listAudio, List<PhotoVideoToSend> listVideoToAdd, List<PhotoVideo> listVideo, ListObjectSaved listObjectSavedPage, INavigation Navigation, bool blockNavigation = false, bool gdpr1Checked = false, bool gdpr2Checked = false, bool gdpr3Checked = false, List<GDPRDetailObject> listGdpr = null, string stateId = "", string stateDescription = "")
        {
            try
            {
                var listLocalPhotos = new List<LocalMedia>();
                var listLocalAudios = new List<LocalMedia>();
                var listLocalVideos = new List<LocalMedia>();
                var listGdprDetailObject = new List<GDPRDetailObject>();
                // File copying and consent building sit in their own try. If a copy throws, the
                // record is still stored with whatever media lists were filled up to that point.
                try
                {
                    // Media is copied under a per-app directory from the platform service, into
                    // photo, audio and video subfolders.
                    var directory = DependencyService.Get<IGetDirectory>().GetDirectoryPath(Session.AppWithValues.App.Guid);
                    foreach (var photo in listPhotoToAdd ?? new List<PhotoVideoToSend>())
                    {
                        using (var bytes = new MemoryStream())
                        {
                            // The file name is a timestamp to the second plus a Guid, so photos
                            // copied within the same second, by one save or by several, never
                            // share a name.
                            var path = $"{directory}{NotificationHelper.PHOTO_FOLDER}/{DateTime.Now.ToString("yyyyMMdd_HHmmss")}_{Guid.NewGuid()}.jpg";
                            // File.Copy throws if the source is missing or the target exists. The
                            // Guid in the name rules out the second case, and the first ends all
                            // copying through the inner catch.
                            File.Copy(photo.FilePath, path);
                            listLocalPhotos.Add(new LocalMedia(path, false, DateTime.Now, photo.Description));
                        }
                    }
                    foreach (var audio in listAudioToAdd ?? new List<UriObject>())
                    {
                        var rowKeyAudio = Guid.NewGuid().ToString();
                        // Clips are stored with a .WAV extension and a name of the same
                        // timestamp-plus-Guid form as photos.
                        var audioPath = $"{directory}{NotificationHelper.AUDIO_FOLDER}/{DateTime.Now.ToString("yyyyMMdd_HHmmss")}_{Guid.NewGuid()}.WAV";
                        File.Copy(audio.Uri, audioPath);
                        // A clip keeps its own recording timestamp when it has one; otherwise it
                        // is stamped with the current time.
                        listLocalAudios.Add(new LocalMedia(audioPath, false, audio.Timestamp.HasValue ? Convert.ToDateTime(audio.Timestamp) : DateTime.Now, string.Empty));
                    }
                    foreach (var video in listVideoToAdd ?? new List<PhotoVideoToSend>())
                    {
                        // Videos are stored as .mp4 under the video folder, named like photos and
                        // clips.
                        var path = $"{directory}{NotificationHelper.VIDEO_FOLDER}/{DateTime.Now.ToString("yyyyMMdd_HHmmss")}_{Guid.NewGuid()}.mp4";
                        File.Copy(video.FilePath, path);
                        listLocalVideos.Add(new LocalMedia(path, false, DateTime.Now, video.Description));
                    }
                    foreach (var photo in listPhoto ?? new List<PhotoVideo>())
                    {
                        // Photos already stored on the server are kept only as references, with
                        // the online flag set to true. LoadSavedRecord re-uploads only entries
                        // whose flag is false, so these are never sent twice.
                        if (photo.IsFromAzure && !listLocalPhotos.Any(x => x.Path.Equals(photo.Image)))
                        {
                            listLocalPhotos.Add(new LocalMedia(photo.Image, true, DateTime.Now, photo.Description));
                        }
                    }
                    foreach (var audio in listAudio ?? new List<UriObject>())
                    {
                        // Audio works like photos: online entries are referenced, and local copies
                        // are flagged false so they can be uploaded later.
                        if (audio.IsOnline && !listLocalAudios.Any(x => x.Path.Equals(audio.Uri)))
                        {
                            // Online clips keep their remote Uri as the path, so a later resend
                            // passes that Uri back instead of uploading it again.
                            listLocalAudios.Add(new LocalMedia(audio.Uri, true, audio.Timestamp.HasValue ? Convert.ToDateTime(audio.Timestamp) : DateTime.Now, string.Empty));
                        }
                    }
                    foreach (var video in listVideo ?? new List<PhotoVideo>())
                    {
                        // Videos on the server are kept as references too, and never sent again.
                        if (video.IsOnline && !listLocalVideos.Any(x => x.Path.Equals(video.Image)))
                        {
                            listLocalVideos.Add(new LocalMedia(video.Image, true, DateTime.Now, video.Description));
                        }
                    }
                    if (listGdpr == null)
                    {
                        listGdpr = new List<GDPRDetailObject>();
                    }
                    // Same consent rule as SaveRecord: an edit reuses the stored texts, while a
                    // new record takes the configured ones.
                    if (isEditing)
                    {
                        listGdprDetailObject = GetGDPRList(isEditing, gdpr1Checked, gdpr2Checked, gdpr3Checked, listGdpr);
                    }
                    else
                    {
                        listGdprDetailObject = GetGDPRList(false, gdpr1Checked, gdpr2Checked, gdpr3Checked, new List<GDPRDetailObject>());
                    }
                }
                catch (Exception ex)
                {
                    // Logged only, so execution continues to the insert with the partial media
                    // lists and whatever consent list was built.
                    Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "SaveLocalRecord SaveObject", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                }
                // Each list is stored as a JSON string column. LoadSavedRecord deserializes these
                // same columns when it resends the record.
                var savedRecord = new SavedRecord(Session.AppWithValues.App.Guid, Session.User.Guid, JsonConvert.SerializeObject(obj), rowKey, JsonConvert.SerializeObject(listLocalPhotos), JsonConvert.SerializeObject(listLocalAudios), JsonConvert.SerializeObject(listLocalVideos), JsonConvert.SerializeObject(listPhotoToUpdate ?? new List<FileDescription>()), JsonConvert.SerializeObject(listVideoToUpdate ?? new List<FileDescription>()), gdpr1Checked, gdpr2Checked, gdpr3Checked, JsonConvert.SerializeObject(listGdprDetailObject), stateId, stateDescription);
                // A record with the same app, user and rowKey reuses its existing Id, so the
                // upsert overwrites that row instead of adding a duplicate. A failed resend from
                // LoadSavedRecord therefore updates the cached row in place.
                var existingRecord = SqlLiteService.GetInstance.SelectRecord(Session.AppWithValues.App.Guid, Session.User.Guid, rowKey);
                if (existingRecord != null)
                {
                    if (existingRecord.Id.HasValue)
                    {
                        savedRecord.Id = existingRecord.Id;
                    }
                }
                // UpsertRecord returns the number of changed rows. Zero is treated as a failed
                // local save.
                var changedRows = SqlLiteService.GetInstance.UpsertRecord(savedRecord);
                if (changedRows > 0)
                {
                    // The extra arguments select a distinct toast style for the local-save
                    // message.
                    DependencyService.Get<IGetToast>().GetToast("Il record è stato salvato in locale.", string.Empty, true);
                    if (listObjectSavedPage != null)
                    {
                        listObjectSavedPage.InitializeList();
                    }
                    // blockNavigation is true during LoadSavedRecord, so a cached record that
                    // fails again does not close any page.
                    if (!blockNavigation)
                    {
                        await Navigation.PopModalAsync();
                    }
                }
                else
                {
                    // The record is neither sent nor cached in this case, and only the generic
                    // retry toast tells the user.
                    DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore. Riprovare");
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "SaveLocalRecord", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Builds a record's display text from the components listed on the primary object. Single
        /// takes one value, Concatenation joins the non-empty values, and Formatted fills a
        /// template. SaveObject uses the result as the saved record's description, and any
        /// exception yields an empty string.
        /// </summary>
        public static string GetPrimaryObjectDescription(PrimaryObject primaryObject, List<SectionUIList> pages, bool isSection = false, SectionUIDefinition sectionDef = null)
        {
            try
            {
                switch (primaryObject.Type)
                {
                    case EnumPrimaryObject.Single:
                        // Single uses only the first listed component. An empty ListObjectsName
                        // makes First throw, and the catch then returns string.Empty.
                        var component = primaryObject.ListObjectsName.First();
                        // GetValueOfComponent reads the component's current value from the pages,
                        // or from the given section when isSection is set.
                        return ObjectCreater.Instance.GetValueOfComponent(component, pages, isSection, sectionDef);
                    case EnumPrimaryObject.Concatenation:
                    case EnumPrimaryObject.Formatted:
                        // Values are collected in the order of ListObjectsName, which is the order
                        // the separator and placeholders consume them.
                        var list = new List<string>();
                        foreach (var el in primaryObject.ListObjectsName)
                        {
                            // A null component value becomes an empty string, so the list holds no
                            // nulls for the join or the format.
                            list.Add(ObjectCreater.Instance.GetValueOfComponent(el, pages, isSection, sectionDef) ?? string.Empty);
                        }
                        // Empty component values are dropped before joining, so a Concatenation
                        // never shows doubled separators. For example, "A", "" and "B" with
                        // separator ", " give "A, B". If every value is empty, Aggregate throws on
                        // the empty list and the catch returns string.Empty. A Formatted text
                        // keeps them, so each value stays in its own placeholder.
                        list.RemoveAll(x => string.IsNullOrEmpty(x) && primaryObject.Type == EnumPrimaryObject.Concatenation);
                        if (primaryObject.Type == EnumPrimaryObject.Concatenation)
                        {
                            // Join the non-empty values with the configured separator.
                            return list.Aggregate((i, j) => i + primaryObject.Separator + j);
                        }
                        else
                        {
                            // Each '@' in FormattedText becomes the next positional placeholder,
                            // so "@ - @" turns into "{0} - {1}". With component values "Rossi" and
                            // "Mario" the result is "Rossi - Mario". An empty value leaves its
                            // placeholder empty.
                            var count = 0;
                            var formattedString = string.Empty;
                            // A null FormattedText makes ToList throw, and the catch returns an
                            // empty string.
                            foreach (var c in primaryObject.FormattedText.ToList())
                            {
                                if (c.Equals('@'))
                                {
                                    // Any literal brace in FormattedText is also read by
                                    // string.Format. Three '@' with only two values ask for {2},
                                    // which has no argument, so Format throws and the result is
                                    // empty.
                                    formattedString += $"{{{count}}}";
                                    count++;
                                }
                                else
                                {
                                    formattedString += c.ToString();
                                }
                            }
                            // Fill the built pattern with the values in order.
                            return string.Format(formattedString, list.ToArray());
                        }
                    default:
                        // Any other type gives no description.
                        return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "GetPrimaryObjectDescription", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                return string.Empty;
            }
        }
        /// <summary>
        /// Recomputes Confirm from every mandatory entry, not only the toggled switch, so turning
        /// one switch off disables Confirm again. If the app has no GDPR configuration, reading
        /// ListGdpr throws, the catch logs it, and the button keeps its state.
        /// </summary>
        void GDPRToggled(object sender, ToggledEventArgs e)
        {
            try
            {
                var count = 0;
                var confirm = true;
                foreach (var gdpr in Session.AppContent.GDPR.ListGdpr)
                {
                    // The counter is incremented before the check, so it is 1-based and matches
                    // switch positions 1 to 3. Mandatory entries past the third never block
                    // confirmation.
                    count++;
                    if (gdpr.Mandatory)
                    {
                        switch (count)
                        {
                            case 1:
                                if (!switchGDPR1.IsToggled)
                                {
                                    confirm = false;
                                }
                                break;
                            case 2:
                                if (!switchGDPR2.IsToggled)
                                {
                                    confirm = false;
                                }
                                break;
                            case 3:
                                if (!switchGDPR3.IsToggled)
                                {
                                    confirm = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                // Confirm ends up enabled exactly when confirm is true. When no entry is mandatory
                // it is always enabled.
                if (confirm)
                {
                    buttonConfirm.IsEnabled = true;
                }
                else
                {
                    buttonConfirm.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "GDPRToggled", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
        /// <summary>
        /// Opens the consent policy URL with the platform launcher when the user taps the policy
        /// link.
        /// </summary>
        async void OnUrlGDPRTapped(object sender, EventArgs e)
        {
            try
            {
                // The URL must parse as an absolute Uri; otherwise the constructor throws and the
                // exception is only logged.
                if (!string.IsNullOrEmpty(Session.AppContent.GDPR.LinkUrlGdpr))
                {
                    await Launcher.OpenAsync(new Uri(Session.AppContent.GDPR.LinkUrlGdpr));
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ConfirmPopup", "OnUrlGDPRTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Closes only this popup. No action key runs, and neither IsPopupOpen nor the registration
        /// page is reset.
        /// </summary>
        async void OnClosePopup(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
