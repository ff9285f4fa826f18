/*
 * Records voice notes in a popup and lists each note as a grid row with play, pause, date and
 * delete controls, keeping an optional badge count in step with the rows. Recording starts in
 * OnRecTapped, which checks the configured maximum and the microphone permission, starts the
 * recorder and runs a one-second timer. OnStopTapped stops the recorder, and
 * Recorder_AudioInputReceived then saves the audio to a temp file, appends it to both lists and
 * has AddRecord build its row. RefreshGridAudio rebuilds every row from ListPath. All rows share
 * one process-wide player, and ResetImagePlayPause finds their icons by StyleId to restore the
 * idle state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using EltaNia.Helpers;
using EltaNia.Popup;
using EltaNia.Services;

using Newtonsoft.Json;

using Plugin.AudioRecorder;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.SimpleAudioPlayer;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

using CalbeVo;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.UIControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AudioView : PopupPage
    {
        /// <summary>
        /// Built in the constructor with silence and timeout stops turned off, so a recording ends
        /// only when StopRecording is called.
        /// </summary>
        AudioRecorderService recorder;

        /// <summary>
        /// Host page; may be null, in which case ShowPanel disables recording and closing skips the
        /// host callback.
        /// </summary>
        private Pages.MainPage mainPage;

        /// <summary>
        /// Every note shown in the grid, both loaded and newly recorded; its count is checked
        /// against the configured maximum before recording.
        /// </summary>
        public List<UriObject> ListPath { get; set; }
        /// <summary>
        /// Only notes recorded in this view since construction or the last ClearList; the entries
        /// are the same objects held in ListPath.
        /// </summary>
        public List<UriObject> ListPathToAdd { get; set; }
        /// <summary>
        /// Number shown on the badge; raised once per new recording and set to ListPath.Count by
        /// RefreshGridAudio.
        /// </summary>
        public int IndexRecorder { get; set; }
        /// <summary>
        /// Grid row that the next AddRecord fills; it only goes back to 0 in RefreshGridAudio.
        /// </summary>
        private int rowIndexGrid = 0;
        /// <summary>
        /// True from the start of a recording until its recording task completes; the timer loop
        /// stops when it turns false.
        /// </summary>
        private bool isRunningTimer = false;
        /// <summary>
        /// Seconds elapsed in the current recording, shown in labelTimer.
        /// </summary>
        private int _duration;
        /// <summary>
        /// Generation number of the timer loop; only the loop whose number matches keeps counting.
        /// </summary>
        private int _timerRun;
        /// <summary>
        /// When null or modifiable, AddRecord places a delete icon in each row.
        /// </summary>
        public ObjectDetail CurrentObject { get; set; }

        /// <summary>
        /// Optional; when set, it shows the number of notes or hides itself when there are none.
        /// </summary>
        public Badge Badge { get; set; }


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AudioView"/> class.
        /// </summary>
        public AudioView(Badge badge = null, Pages.MainPage main = null)
        {
            InitializeComponent();
            // Icons are loaded from embedded resources, so the resource names must match the
            // assembly's embedded images.
            imageRec.Source = ImageSource.FromResource("EltaNia.Images.rec.png");
            imageStop.Source = ImageSource.FromResource("EltaNia.Images.stop.png");
            imageClose.Source = ImageSource.FromResource("EltaNia.Images.minimize.png");
            labelAddAudio.Text = "Aggiungi dei messaggi vocali";

            this.ListPath = new List<UriObject>();
            this.ListPathToAdd = new List<UriObject>();

            this.Badge = badge;


            mainPage = main;

            // With both automatic stops off, the recording runs until the user taps stop.
            recorder = new AudioRecorderService
            {
                StopRecordingOnSilence = false,
                StopRecordingAfterTimeout = false,
            };
            // Fires once the recorder has finished a recording; this is where the file is saved
            // and the row is added.
            recorder.AudioInputReceived += Recorder_AudioInputReceived;

            // The player is a process-wide singleton, so the end of any playback resets this
            // view's play and pause icons.
            CrossSimpleAudioPlayer.Current.PlaybackEnded += (a, b) =>
            {
                ResetImagePlayPause();
            };
        }

        #endregion

        #region public methods
        /// <summary>
        /// Show this instance.
        /// </summary>
        public void ShowPanel()
        {
            try
            {
                // Equivalent to no editing or editing with components enabled; for example,
                // editing with components disabled turns both buttons off until
                // EnableDisableComponent or a new ShowPanel enables them.
                if (mainPage != null && (!mainPage.IsEditing || (mainPage.IsEditing && mainPage.IsComponentsEnabled)))
                {
                    imageRec.IsEnabled = true;
                    imageStop.IsEnabled = true;
                }
                else
                {
                    imageRec.IsEnabled = false;
                    imageStop.IsEnabled = false;
                }
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "ShowPanel", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Hides the panel.
        /// </summary>
        public async void HidePanel()
        {
            try
            {
                // Playback is stopped first so audio does not keep playing after the popup is
                // gone; the host hides its panel before the popup is removed.
                CrossSimpleAudioPlayer.Current.Stop();
                if (mainPage != null)
                {
                    mainPage.HidePanel();
                }
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "HidePanel", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Clears list of audio on save
        /// </summary>
        public void ClearList()
        {
            try
            {
                // New lists are assigned rather than the old ones cleared, so a caller still
                // holding the old lists keeps their contents; the grid, IndexRecorder and badge
                // are left unchanged.
                ListPath = new List<UriObject>();
                ListPathToAdd = new List<UriObject>();
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "ClearList", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        #endregion

        #region async task event

        /// <summary>
        /// event on rec tapped
        /// </summary>
        /// <param name="sender">Object that trigering the event</param>
        /// <param name="e">event args</param>
        private async void OnRecTapped(object sender, EventArgs e)
        {
            try
            {
                // Stops any playback and resets all row icons so recording and playback never
                // overlap.
                CrossSimpleAudioPlayer.Current.Stop();
                ResetImagePlayPause();

                // The configuration JSON is parsed on every tap; if parsing fails, the exception
                // is logged and nothing is recorded.
                var appConfig = JsonConvert.DeserializeObject<AppConfiguration>(Session.AppWithValues.App.Configuration);


                // Loaded notes count too: with NumMaxAudio of 3 and three entries in ListPath, the
                // toast appears and recording does not start.
                if (ListPath.Count >= appConfig.NumMaxAudio)
                {
                    DependencyService.Get<IGetToast>().GetToast("Hai raggiunto il numero massimo di audio", "", false);
                    return;
                }

                // The permission is requested only when it is not already granted; a refusal shows
                // a toast and ends the tap.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync<MicrophonePermission>();

                if (status != PermissionStatus.Granted)
                {
                    var results = await CrossPermissions.Current.RequestPermissionAsync<MicrophonePermission>();

                    if (results != PermissionStatus.Granted)
                    {
                        DependencyService.Get<IGetToast>().GetToast("È necessario abilitare il permesso del microfono per registrare i file vocali.", "", true);
                        return;
                    }
                }

                // The outer await waits for recording to start; the returned inner task completes
                // only when the recording ends.
                Task<string> audioRecordTask = await recorder.StartRecording();
                imageRec.IsEnabled = false;
                imageStop.IsEnabled = true;
                imageRec.Opacity = 0.5;
                imageStop.Opacity = 1;

                // The flag must be set before StartTimer, otherwise its loop would exit at once.
                isRunningTimer = true;
                labelTimer.Text = "00:00";
                labelTimer.IsVisible = true;
                // Not awaited, so the timer ticks while this method waits on the recording task.
                StartTimer();

                // Completes after OnStopTapped stops the recorder; the saved file is handled in
                // Recorder_AudioInputReceived, not here.
                await audioRecordTask;

                // Clearing the flag makes the timer loop return at its next tick; the label keeps
                // its last value.
                isRunningTimer = false;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "OnRecTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        public async void StartTimer()
        {
            // Restarts the count for each recording; a loop from an earlier run that reads
            // _duration afterwards returns before using it, because its run number no longer
            // matches.
            _duration = 0;
            // Each start has its own run, so a loop left in its delay by a quick stop and new start
            // ends instead of counting beside the new one.
            var run = ++_timerRun;

            while (isRunningTimer)
            {
                // One tick per second; after 65 ticks the label shows "01:05". The mm field is the
                // minutes part only, so 3661 seconds shows "01:01".
                await Task.Delay(1000);

                // Checked after the delay because the recording may have stopped, or a new run may
                // have started, while this loop was waiting.
                if (!isRunningTimer || run != _timerRun)
                {
                    return;
                }
                _duration++;
                var timeSpan = TimeSpan.FromSeconds(_duration);
                var time = timeSpan.ToString(@"mm\:ss");
                // The loop resumes on the context that started it, here the UI thread from the tap
                // handler, so the label can be set directly.
                labelTimer.Text = time;
            }
        }

        /// <summary>
        /// event on stop tapped
        /// </summary>
        /// <param name="sender">Object that trigering the event</param>
        /// <param name="e">event args</param>
        private async void OnStopTapped(object sender, EventArgs e)
        {
            try
            {
                // The buttons switch back before the stop is awaited, so the display changes at
                // once even if stopping takes time.
                imageRec.IsEnabled = true;
                imageStop.IsEnabled = false;
                imageStop.Opacity = 0.5;
                imageRec.Opacity = 1;

                if (recorder != null)
                {
                    // Stopping completes the task awaited in OnRecTapped and leads to
                    // Recorder_AudioInputReceived for the finished file.
                    await recorder.StopRecording(true);
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "OnStopTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// event on recorder audio input received
        /// </summary>
        /// <param name="sender">Object that trigering the event</param>
        /// <param name="audioFile">audio file</param>
        private void Recorder_AudioInputReceived(object sender, string audioFile)
        {
            try
            {
                // Makes the player area visible, since it may have been hidden while no notes
                // existed.
                stackPlayer.IsVisible = true;
                // The recorded audio is read from the recorder and saved through the platform file
                // service into the temp folder.
                var stream = recorder.GetAudioFileStream();
                // Each recording gets a new file name in the temp area, so a note still listed is
                // never overwritten, even after a delete. The same object goes into both lists.
                ListPath.Add(new UriObject(DependencyService.Get<IFileService>().SaveFile(string.Format("{0}.WAV", Guid.NewGuid()), stream, "temp"), DateTime.Now, string.Empty, false));
                ListPathToAdd.Add(ListPath.Last());
                // The counter counts the rows; AddRecord reads it for the badge count.
                IndexRecorder++;
                // The row is built with no stream; the play handler fetches it on first use.
                var path = ListPath.Last() ?? new UriObject();
                // The timestamp is the time the entry was added, falling back to now when none is
                // set.
                Model.AudioStream myAudioStream = new Model.AudioStream(path.Uri, null, 0, path.Timestamp.HasValue ? Convert.ToDateTime(path.Timestamp) : DateTime.Now, path.Description, path.IsOnline);
                // Appends the new row at rowIndexGrid and updates the badge using the counter
                // raised just above.
                AddRecord(myAudioStream);

                // setto visibile la label modified
                mainPage?.SetLabelModifiedVisiblity(true);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "Recorder_AudioInputReceived", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }


        /// <summary>
        /// Adds the record.
        /// </summary>
        /// <param name="audio">Path record</param>
        public void AddRecord(Model.AudioStream audio)
        {
            try
            {
                // The StyleId values "Play" and "Pause" are what ResetImagePlayPause matches to
                // find these icons across all rows.
                var imagePlay = new Image
                {
                    WidthRequest = 30,
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    StyleId = "Play",
                    Source = ImageSource.FromResource("EltaNia.Images.play.png")
                };
                // Pause starts disabled and dimmed; it becomes active only while this row is
                // playing.
                var imagePause = new Image
                {
                    WidthRequest = 30,
                    HeightRequest = 30,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    StyleId = "Pause",
                    Source = ImageSource.FromResource("EltaNia.Images.pause.png"),
                    IsEnabled = false,
                    Opacity = 0.5
                };


                DateTime timestampAudio;
                // The timestamp is converted to text and parsed back; if parsing fails, the row
                // shows the default date 01/01/0001 00:00.
                DateTime.TryParse(audio.Timestamp.ToString(), out timestampAudio);

                var date = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    TextColor = Color.Black,
                    FontSize = 16,
                    Text = timestampAudio.ToString("dd/MM/yyyy HH:mm")
                };

                // Notes already online have no visible delete icon, so only local notes can be
                // removed.
                var deleteImg = new Image
                {
                    WidthRequest = 25,
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    StyleId = "Delete",
                    Source = ImageSource.FromResource("EltaNia.Images.error_red.png"),
                    IsVisible = !audio.IsOnline
                };


                var tapPlayGestureRecognizer = new TapGestureRecognizer();
                // The row's AudioStream travels as the command parameter, so the handler reads it
                // back from TappedEventArgs.
                tapPlayGestureRecognizer.CommandParameter = audio;
                tapPlayGestureRecognizer.Tapped += async (sender, e) =>
                {
                    try
                    {
                        // Stopping and resetting every row first ensures only this row shows as
                        // playing.
                        CrossSimpleAudioPlayer.Current.Stop();
                        ResetImagePlayPause();

                        imagePlay.IsEnabled = false;
                        imagePause.IsEnabled = true;
                        imagePlay.Opacity = 0.5;
                        imagePause.Opacity = 1;

                        var audioSel = (e as TappedEventArgs).Parameter as Model.AudioStream;
                        // The stream is fetched on the first play and kept on the object, so later
                        // plays reuse it.
                        if (audioSel.Stream == null)
                        {
                           await Pages.NewsPage.GetStreamAudio(audioSel);
                        }

                        // Rewinding to 0 makes each play start from the beginning, including after
                        // an earlier play or pause.
                        audioSel.Stream.Position = 0;

                        CrossSimpleAudioPlayer.Current.Load(audioSel.Stream);
                        CrossSimpleAudioPlayer.Current.Play();
                    }
                    catch (Exception ex)
                    {
                        Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "AddRecord(string path) playTapped.Tapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                    }
                };

                var tapPauseGestureRecognizer = new TapGestureRecognizer();
                // Pause stops the player rather than suspending it, so the next play starts over
                // from the beginning.
                tapPauseGestureRecognizer.Tapped += (sender, e) =>
                {
                    try
                    {

                        imagePlay.IsEnabled = true;
                        imagePause.IsEnabled = false;
                        imagePause.Opacity = 0.5;
                        imagePlay.Opacity = 1;

                        CrossSimpleAudioPlayer.Current.Stop();

                        ResetImagePlayPause();
                    }
                    catch (Exception ex)
                    {
                        Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "AddRecord(string path) stopTapped.Tapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                    }
                };


                var tapDeleteGestureRecognizer = new TapGestureRecognizer();
                // The delete icon carries the note's Url, which is passed on as the id of the item
                // to delete.
                tapDeleteGestureRecognizer.CommandParameter = audio.Url;
                tapDeleteGestureRecognizer.Tapped += async (sender, e) =>
                {
                    try
                    {
                        CrossSimpleAudioPlayer.Current.Stop();
                        ResetImagePlayPause();

                        string idToDelete = (e as TappedEventArgs).Parameter.ToString();
                        // Only a confirmation is shown here; the confirm popup receives the key
                        // "DeleteAudio", the id and this view.
                        await Navigation.PushPopupAsync(new ConfirmPopup("DeleteAudio", "Attenzione!", "Sei sicuro di voler eliminare l'audio?", "Sì", "No", idToDelete, this), true);
                    }
                    catch (Exception ex)
                    {
                        Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "AddRecord(string path) deleteTapped.Tapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                    }
                };

                imagePlay.GestureRecognizers.Add(tapPlayGestureRecognizer);
                imagePause.GestureRecognizers.Add(tapPauseGestureRecognizer);

                deleteImg.GestureRecognizers.Add(tapDeleteGestureRecognizer);

                // Columns are 0 for play, 1 for pause, 2 for the date and 3 for delete, all in the
                // same row.
                gridAudio.Children.Add(imagePlay, 0, rowIndexGrid);
                gridAudio.Children.Add(imagePause, 1, rowIndexGrid);
                gridAudio.Children.Add(date, 2, rowIndexGrid);
                // The same as the object being null or modifiable; otherwise the row has no delete
                // icon at all.
                if (CurrentObject == null || (CurrentObject != null && CurrentObject.CanModify))
                {
                    gridAudio.Children.Add(deleteImg, 3, rowIndexGrid);
                }

                // Moves to the next row, so successive calls stack rows downward.
                rowIndexGrid++;
                if (this.Badge != null)
                {
                    // For example, after the third recording IndexRecorder is 3 and the badge
                    // reads "3"; at 0 it is cleared and hidden.
                    if (IndexRecorder > 0)
                    {
                        Badge.SetText(IndexRecorder.ToString());
                        Badge.ShowComponent();
                    }
                    else
                    {
                        Badge.SetText(string.Empty);
                        Badge.HideComponent();
                    }
                }

                // Any added row hides the placeholder; only RefreshGridAudio shows it again, when
                // the list is empty.
                labelAddAudio.IsVisible = false;
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "AddRecord(string path)", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Hides the buttons.
        /// </summary>
        public void HideButtons()
        {
            try
            {
                // Hides only the recording controls; the list and playback stay usable.
                stackRecorder.IsVisible = false;
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "HideButtons", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Refreshs the grid audio
        /// </summary>
        public void RefreshGridAudio()
        {
            try
            {
                // Rows are rebuilt from row 0 so that their order matches ListPath.
                gridAudio.Children.Clear(); // reset the grid
                stackPlayer.IsVisible = true;
                rowIndexGrid = 0;
                labelTimer.Text = "00:00";
                labelTimer.IsVisible = false;

                // With two entries, rows 0 and 1 are created; AddRecord updates the badge with the
                // old counter on each call, and the block below sets the final value.
                foreach (var item in ListPath)
                {
                    Model.AudioStream myAudioStream = new Model.AudioStream(item.Uri, null, 0, item.Timestamp.HasValue ? Convert.ToDateTime(item.Timestamp) : DateTime.Now, item.Description, item.IsOnline);
                    AddRecord(myAudioStream);
                }

                // Keeping the counter equal to the list count makes the badge match the rows.
                IndexRecorder = ListPath.Count; // reset the index of counting record

                // Shows the placeholder text only when there are no notes.
                if (IndexRecorder > 0)
                {
                    labelAddAudio.IsVisible = false;
                }
                else
                {
                    labelAddAudio.IsVisible = true;
                }

                if (this.Badge != null)
                {
                    if (IndexRecorder > 0)
                    {
                        Badge.SetText(IndexRecorder.ToString());
                        Badge.ShowComponent();
                    }
                    else
                    {
                        Badge.SetText(string.Empty);
                        Badge.HideComponent();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "RefreshGridAudio", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        #endregion

        #region Private task events

        /// <summary>
        ///Resets the image play pause.
        /// </summary>
        private void ResetImagePlayPause()
        {
            try
            {
                // Every Play icon is enabled and every Pause icon is disabled; Delete icons and
                // labels are left unchanged.
                foreach (var item in gridAudio.Children)
                {
                    if (item is Image)
                    {
                        var imgView = item as Image;
                        if (imgView.StyleId.Equals("Play"))
                        {
                            imgView.IsEnabled = true;
                            imgView.Opacity = 1;
                        }
                        else if (imgView.StyleId.Equals("Pause"))
                        {
                            imgView.IsEnabled = false;
                            imgView.Opacity = 0.5;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "ResetImagePlayPause", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// event on player stop reproducing audio
        /// </summary>
        /// <param name="sender">Object</param>
        /// <param name="e">Event args</param>
        private void Player_FinishedPlaying(object sender, EventArgs e)
        {
            try
            {
                // Applies the same reset as the PlaybackEnded handler set in the constructor.
                ResetImagePlayPause();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "Player_FinishedPlaying", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Task evet on close tapped
        /// </summary>
        /// <param name="sender">Object that triggering the event</param>
        /// <param name="e">Event args</param>
        private async void OnCloseTapped(object sender, EventArgs e)
        {
            try
            {
                // Follows the same steps as HidePanel: stop playback, notify the host, then remove
                // the popup.
                CrossSimpleAudioPlayer.Current.Stop();

                if (mainPage != null)
                {
                    mainPage.HidePanel();
                }
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "OnCloseTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// R the grid icon tapped.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private async void OnGridIconTapped(object sender, EventArgs e)
        {
            try
            {
                // Prevents a second popup from opening over one that is already shown; the flag is
                // set before each push below.
                if (mainPage.IsPopupOpen)
                    return;

                // While editing with components disabled on a modifiable record, the user is
                // offered to enable editing; on a record that cannot be modified, only a notice is
                // shown; in any other case the tap does nothing.
                if (mainPage.IsEditing && !mainPage.IsComponentsEnabled && Pages.MainPage.currentObject != null && Pages.MainPage.currentObject.CanModify)
                {
                    mainPage.IsPopupOpen = true;
                    await Navigation.PushPopupAsync(new ConfirmPopup("AbilityContent", "Attenzione!", "Al momento la modifica è disabilitata, vuoi abilitarla?", "Sì", "No", mainPage, false), true);
                }
                else if (mainPage.IsEditing && Pages.MainPage.currentObject != null && !Pages.MainPage.currentObject.CanModify)
                {
                    mainPage.IsPopupOpen = true;
                    await Navigation.PushPopupAsync(new ConfirmPopup("CantModify", "Attenzione!", "Non è possibile modificare il record", "OK", mainPage), true);
                }
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "OnGridIconTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// Enables the disable components.
        /// </summary>
        /// <param name="enabled">If set to <c>true</c> enabled.</param>
        public void EnableDisableComponent(bool enabled = false)
        {
            try
            {
                // Both buttons get the same value, and the default of false disables recording
                // entirely.
                imageRec.IsEnabled = enabled;
                imageStop.IsEnabled = enabled;
            }
            catch (Exception e)
            {
                Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "AudioView", "EnableDisableComponent", string.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        #endregion

    }
}
