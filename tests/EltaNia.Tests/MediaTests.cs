/*
 * Exercises the media panels of a record form: photos, videos and voice notes, from capture
 * through limits, zoom, playback and deletion. The tests then follow the media through saving to
 * the server, reopening the saved record, an offline edit, and the read-only and enable-editing
 * prompts. CrossMedia and AudioRecorderService are given files written by Input. Configure
 * rewrites the Manutenzioni app's configuration in the Store before NewRecord opens the form.
 * Panels open from icons on MainPage through OpenPanel and are driven through their named
 * controls. Save fills the mandatory fields, confirms with the first consent and returns the
 * record the Store then holds, whose Files later asserts compare byte for byte with what was
 * captured.
 */
using EltaNia.Model;
using EltaNia.Pages;
using EltaNia.Popup;
using EltaNia.UIControls;
using FFImageLoading.Forms;
using MediaManager;
using Newtonsoft.Json;
using Plugin.AudioRecorder;
using Plugin.Media;
using Plugin.SimpleAudioPlayer;
using Server;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace EltaNia.Tests
{
    public class MediaTests : AppTest
    {
        /// <summary>
        /// A file of the test's own, as the camera, the gallery or the microphone would give it.
        /// </summary>
        private string Input(string name, byte[] bytes)
        {
            // The file goes in the test's DataFolder. The folder is created first because
            // File.WriteAllBytes does not create missing directories, and an existing file of the
            // same name is overwritten.
            string path = Path.Combine(DataFolder, name);
            Directory.CreateDirectory(DataFolder);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// Changes a number of the Manutenzioni app's configuration, as its developer would.
        /// </summary>
        private void Configure(string name, int value)
        {
            // Single throws unless exactly one app in the Store is named Manutenzioni.
            CalbeVo.App app = BackEnd.Store.Apps.Single(x => x.App.Name == "Manutenzioni").App;
            // Replaces the digits after "name": in the JSON text, so "NumMaxPhoto":5 becomes
            // "NumMaxPhoto":2. The pattern allows no space after the colon and only a plain
            // integer; if the key is absent or written otherwise, Regex.Replace leaves the text
            // unchanged.
            app.Configuration = System.Text.RegularExpressions.Regex.Replace(app.Configuration, $"\"{name}\":\\d+", $"\"{name}\":{value}");
        }

        /// <summary>
        /// Generic over the popup type, so callers get their SliderPhotoView, SliderVideoView or
        /// AudioView already typed.
        /// </summary>
        private static async Task<T> OpenPanel<T>(MainPage form, string icon) where T : Rg.Plugins.Popup.Pages.PopupPage
        {
            Ui.Tap(Ui.Field<Image>(form, icon));
            return await Wait.ForPopup<T>();
        }

        private static string BadgeText(MainPage form, string badge)
        {
            // The badge's count label; callers compare its text, such as "2" after two photos.
            return Ui.Named<Label>(Ui.Field<Badge>(form, badge), "labelNumber").Text;
        }

        /// <summary>
        /// Taps a panel's camera button with a camera that fails to store what it took: the
        /// failure is logged and both the panel's buttons are usable again.
        /// </summary>
        private async Task TapFailingCamera(Rg.Plugins.Popup.Pages.PopupPage panel, string add, string load, string handler)
        {
            Ui.Tap(Ui.Named<Image>(panel, add));
            // The failure is recognised only by a Store log whose message starts with the
            // handler's name, such as OnAddPhotoTapped.
            Assert.True(await Wait.For(() => BackEnd.Store.Logs.Any(x => x.Message.StartsWith(handler))));
            Assert.True(Ui.Named<Image>(panel, add).IsEnabled && Ui.Named<Image>(panel, load).IsEnabled);
        }

        private static async Task Confirm(string text)
        {
            ConfirmPopup confirm = await Wait.ForPopup<ConfirmPopup>();
            Assert.Equal(text, Ui.Named<Label>(confirm, "labelText").Text);
            Ui.Named<Button>(confirm, "buttonConfirm").SendClicked();
        }

        /// <summary>
        /// Fills the new record's mandatory fields, saves it with the first consent and gives the
        /// record that the server then holds.
        /// </summary>
        private async Task<RecordData> Save(MainPage form, string description)
        {
            // Fields are found by StyleId among all the form's descendants; First throws if the
            // form lacks them.
            Ui.Descendants(form).OfType<Entry>().First(x => x.StyleId == "Descrizione").Text = description;
            Ui.Tap(Ui.Descendants(form).OfType<Picker>().First(x => x.StyleId == "Tipo"));
            EltaNia.Popup.PickerPopup tipo = await Wait.ForPopup<EltaNia.Popup.PickerPopup>();
            // Row 0 of the Tipo picker's fixed list is chosen. Waiting for an empty popup stack
            // makes sure the picker has closed before the save icon is tapped.
            Ui.Named<ListView>(tipo, "listViewFixed").NotifyRowTapped(0, null);
            await Wait.For(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 0);
            Ui.Tap(Ui.Field<Image>(form, "imageSave"));
            ConfirmPopup save = await Wait.ForPopup<ConfirmPopup>();
            Ui.Named<Switch>(save, "switchGDPR1").IsToggled = true;
            Ui.Named<Button>(save, "buttonConfirm").SendClicked();
            // Saving finishes asynchronously, so the Store is polled until a record with this
            // description appears. Single then requires it to be the only one, so each caller's
            // description must be unique in the Store.
            Assert.True(await Wait.For(() => BackEnd.Store.Records.Any(x => x.Description == description)));
            return BackEnd.Store.Records.Single(x => x.Description == description);
        }

        /// <summary>
        /// The row that the video list shows for an item, built from its template.
        /// </summary>
        private static View Row(SliderVideoView panel, object item)
        {
            // The row is built from the CollectionView's ItemTemplate, not taken from the rendered
            // list, and bound to the item by hand, so its gestures act on that item. Each call
            // creates a new row.
            View row = (View)Ui.Named<CollectionView>(panel, "collectionVideo").ItemTemplate.CreateContent();
            row.BindingContext = item;
            return row;
        }

        /// <summary>
        /// The icons of a voice note's row: Play, Pause and Delete.
        /// </summary>
        private static Image AudioIcon(AudioView panel, string styleId, int row = 0)
        {
            // All rows' icons share one Grid, and the row index picks the n-th icon with the given
            // StyleId: row 1 with "Play" is the second Play icon. ElementAt throws if there are
            // fewer rows.
            return Ui.Named<Grid>(panel, "gridAudio").Children.OfType<Image>().Where(x => x.StyleId == styleId).ElementAt(row);
        }

        [Fact]
        public async Task PhotosAreTakenOrPickedDescribedZoomedDeletedUpToTheLimit()
        {
            // A limit of 2 photos, so the third add below must be refused with a toast.
            Configure("NumMaxPhoto", 2);
            CrossMedia.GalleryPhotoFile = Input("gallery.jpg", new byte[] { 4, 5, 6 });
            MainPage form = await NewRecord();
            SliderPhotoView panel = await OpenPanel<SliderPhotoView>(form, "imagePhoto");

            // A camera that fails to store its picture leaves the panel usable.
            CrossMedia.CameraPhotoFile = Path.Combine(DataFolder, "persa.jpg");
            await TapFailingCamera(panel, "buttonAddPhoto", "buttonLoadPhoto", "OnAddPhotoTapped");
            CrossMedia.CameraPhotoFile = Input("camera.jpg", new byte[] { 1, 2, 3 });
            Ui.Tap(Ui.Named<Image>(panel, "buttonAddPhoto"));
            Assert.True(await Wait.For(() => panel.ListPhoto.Count == 1));
            Ui.Tap(Ui.Named<Image>(panel, "buttonLoadPhoto"));
            Assert.True(await Wait.For(() => panel.ListPhoto.Count == 2));
            Assert.Equal("2", BadgeText(form, "badgePhoto"));
            // The second photo came from the gallery; its bytes 4, 5, 6 show that ListPhoto keeps
            // the order of the adds.
            Assert.Equal(new byte[] { 4, 5, 6 }, File.ReadAllBytes(panel.ListPhoto[1].Image));
            Ui.Tap(Ui.Named<Image>(panel, "buttonAddPhoto"));
            Assert.True(await Wait.ForToast("Hai raggiunto il numero massimo di foto"));
            Assert.Equal(2, panel.ListPhoto.Count);

            // The description entry edits the photo on show, the first one, and the change appears
            // on ListPhotoToAdd[0].
            Ui.Named<Entry>(panel, "entryDescription").Text = "Caldaia";
            Assert.Equal("Caldaia", panel.ListPhotoToAdd[0].Description);

            // The carousel shows the first photo; a double tap on it zooms.
            CachedImage card = Ui.Descendants(panel).OfType<CachedImage>().Single();
            Ui.Tap(card);
            EltaNia.Popup.ImageZoomPopup zoom = await Wait.ForPopup<EltaNia.Popup.ImageZoomPopup>();
            // The zoom shows the first photo's file; tapping the zoomed image closes it and brings
            // the panel back.
            Assert.Equal(panel.ListPhoto[0].Image, ((FileImageSource)Ui.Named<Image>(zoom, "ProductImg").Source).File);
            Ui.Tap(Ui.Named<Image>(zoom, "ProductImg"));
            await Wait.ForPopup<SliderPhotoView>();

            // Single requires exactly one Image beside the carousel card, the one that deletes the
            // photo. After confirming, the first photo leaves both lists, the badge drops to 1,
            // and the entry shows the remaining gallery photo's description, which is empty.
            Ui.Tap(Ui.Descendants(card.Parent).OfType<Image>().Single());
            await Confirm("Sei sicuro di voler eliminare la foto?");
            Assert.True(await Wait.For(() => panel.ListPhoto.Count == 1));
            Assert.Single(panel.ListPhotoToAdd);
            Assert.Equal("1", BadgeText(form, "badgePhoto"));
            Assert.Equal(string.Empty, Ui.Named<Entry>(panel, "entryDescription").Text);
        }

        [Fact]
        public async Task AVideoIsRecordedConvertedPlayedAndDeleted()
        {
            MainPage form = await NewRecord();
            SliderVideoView panel = await OpenPanel<SliderVideoView>(form, "imageVideo");

            CrossMedia.CameraVideoFile = Path.Combine(DataFolder, "perso.mp4");
            await TapFailingCamera(panel, "buttonAddVideo", "buttonLoadVideo", "OnAddVideoTapped");
            CrossMedia.CameraVideoFile = Input("clip.mp4", new byte[] { 7, 8, 9 });
            Ui.Tap(Ui.Named<Image>(panel, "buttonAddVideo"));
            Assert.True(await Wait.For(() => panel.ListVideo.Count == 1));
            // The stored video keeps the clip's bytes 7, 8, 9; ListVideo holds its path under
            // Image.
            Assert.Equal(new byte[] { 7, 8, 9 }, File.ReadAllBytes(panel.ListVideo[0].Image));
            Assert.Equal("1", BadgeText(form, "badgeVideo"));
            // Closing and reopening must give back the very same panel instance, now showing its
            // list.
            Ui.Tap(Ui.Named<Image>(panel, "videoClose"));
            Assert.Same(panel, await OpenPanel<SliderVideoView>(form, "imageVideo"));
            Assert.True(Ui.Named<StackLayout>(panel, "stackListVideo").IsVisible);

            // The row's single Label plays the video; its first Image deletes it.
            View row = Row(panel, panel.ListVideo[0]);
            Ui.Tap(Ui.Descendants(row).OfType<Label>().Single());
            VideoPlayerPopup player = await Wait.ForPopup<VideoPlayerPopup>();
            // The player's title is the file name only, while CrossMediaManager must have been
            // given the full path and be playing. Closing the player with its first Image stops
            // playback.
            Assert.Equal(Path.GetFileName(panel.ListVideo[0].Image), Ui.Named<Label>(player, "labelTitle").Text);
            Assert.Equal(panel.ListVideo[0].Image, CrossMediaManager.Current.LastPlayed);
            Assert.True(CrossMediaManager.Current.IsPlaying);
            Ui.Tap(Ui.Descendants(player).OfType<Image>().First());
            await Wait.ForPopup<SliderVideoView>();
            Assert.False(CrossMediaManager.Current.IsPlaying);

            Ui.Tap(Ui.Descendants(row).OfType<Image>().First());
            await Confirm("Sei sicuro di voler eliminare il video?");
            Assert.True(await Wait.For(() => panel.ListVideo.Count == 0));
            Assert.Empty(panel.ListVideoToAdd);
            // Deleting the only video empties both lists and hides the badge instead of showing 0.
            Assert.False(Ui.Field<Badge>(form, "badgeVideo").Content.IsVisible);
        }

        [Fact]
        public async Task VoiceNotesAreRecordedPlayedPausedAndDeletedUpToTheLimitEachInItsOwnFile()
        {
            // A limit of 2 voice notes, so the third recording is refused until one is deleted.
            Configure("NumMaxAudio", 2);
            // Three recordings built from different arguments, so later asserts can tell which
            // note was loaded by its bytes.
            byte[][] notes = { Store.Wav(1), Store.Wav(2), Store.Wav(3) };
            MainPage form = await NewRecord();
            AudioView panel = await OpenPanel<AudioView>(form, "imageAudio");
            Label timer = Ui.Named<Label>(panel, "labelTimer");
            // Each pass points the recorder at its own file before recording. Only the first pass
            // waits for the timer to reach 00:01: when i > 0 the || short-circuits and the wait is
            // skipped.
            for (int i = 0; i < 2; i++)
            {
                AudioRecorderService.RecordingFile = Input($"voce{i}.wav", notes[i]);
                Ui.Tap(Ui.Named<Image>(panel, "imageRec"));
                Assert.True(i > 0 || await Wait.For(() => timer.Text == "00:01"));
                Ui.Tap(Ui.Named<Image>(panel, "imageStop"));
                Assert.True(await Wait.For(() => panel.ListPath.Count == i + 1));
            }
            Assert.Equal("2", BadgeText(form, "badgeAudio"));
            Ui.Tap(Ui.Named<Image>(panel, "imageRec"));
            Assert.True(await Wait.ForToast("Hai raggiunto il numero massimo di audio"));

            // Play loads the first note's bytes; while it plays Pause is enabled, and after
            // pausing Play is enabled again.
            Ui.Tap(AudioIcon(panel, "Play"));
            Assert.True(await Wait.For(() => CrossSimpleAudioPlayer.IsPlaying));
            Assert.Equal(notes[0], CrossSimpleAudioPlayer.LoadedAudio);
            Assert.True(AudioIcon(panel, "Pause").IsEnabled);
            Ui.Tap(AudioIcon(panel, "Pause"));
            Assert.False(CrossSimpleAudioPlayer.IsPlaying);
            Assert.True(AudioIcon(panel, "Play").IsEnabled);

            // Deleting a note must remove its file from disk, not just its row. The third
            // recording then fills the list back to the limit of 2.
            string deleted = panel.ListPath[0].Uri;
            Ui.Tap(AudioIcon(panel, "Delete"));
            await Confirm("Sei sicuro di voler eliminare l'audio?");
            Assert.True(await Wait.For(() => panel.ListPath.Count == 1));
            Assert.False(File.Exists(deleted));
            Assert.Equal("1", BadgeText(form, "badgeAudio"));
            AudioRecorderService.RecordingFile = Input("voce2.wav", notes[2]);
            Ui.Tap(Ui.Named<Image>(panel, "imageRec"));
            Ui.Tap(Ui.Named<Image>(panel, "imageStop"));
            Assert.True(await Wait.For(() => panel.ListPath.Count == 2));
            Assert.Equal("2", BadgeText(form, "badgeAudio"));
            // After the delete the rows hold notes 2 and 3 in that order, so row 0 plays notes[1]
            // and row 1 plays notes[2].
            for (int row = 0; row < 2; row++)
            {
                Ui.Tap(AudioIcon(panel, "Play", row));
                Assert.True(await Wait.For(() => notes[row + 1].SequenceEqual(CrossSimpleAudioPlayer.LoadedAudio)));
            }

            Ui.Tap(Ui.Named<Image>(panel, "imageClose"));
            RecordData record = await Save(form, "Note vocali");
            // The saved record's ListAudio keeps that order, and each Uri maps in the Store's
            // Files to the exact bytes recorded.
            Assert.Equal(new[] { notes[1], notes[2] }, record.ListAudio.Select(x => BackEnd.Store.Files[x.Uri]));
        }

        [Fact]
        public async Task ARecordsPhotosVideoAndVoiceNoteGoToTheServerAndComeBack()
        {
            // Every capture source is set up front, so each panel's add takes a prepared file.
            CrossMedia.CameraPhotoFile = Input("camera.jpg", new byte[] { 1, 2, 3 });
            CrossMedia.GalleryPhotoFile = Input("gallery.jpg", new byte[] { 4, 5, 6 });
            CrossMedia.CameraVideoFile = Input("clip.mp4", new byte[] { 7, 8, 9 });
            byte[] wav = Store.Wav(1);
            AudioRecorderService.RecordingFile = Input("voce.wav", wav);
            MainPage form = await NewRecord();

            SliderPhotoView photos = await OpenPanel<SliderPhotoView>(form, "imagePhoto");
            Ui.Tap(Ui.Named<Image>(photos, "buttonAddPhoto"));
            await Wait.For(() => photos.ListPhoto.Count == 1);
            Ui.Tap(Ui.Named<Image>(photos, "buttonLoadPhoto"));
            await Wait.For(() => photos.ListPhoto.Count == 2);
            Ui.Named<Entry>(photos, "entryDescription").Text = "Caldaia";
            Ui.Tap(Ui.Named<Image>(photos, "imageClose"));
            SliderVideoView videos = await OpenPanel<SliderVideoView>(form, "imageVideo");
            Ui.Tap(Ui.Named<Image>(videos, "buttonAddVideo"));
            await Wait.For(() => videos.ListVideo.Count == 1);
            Ui.Tap(Ui.Named<Image>(videos, "videoClose"));
            AudioView audio = await OpenPanel<AudioView>(form, "imageAudio");
            Ui.Tap(Ui.Named<Image>(audio, "imageRec"));
            Ui.Tap(Ui.Named<Image>(audio, "imageStop"));
            await Wait.For(() => audio.ListPath.Count == 1);
            Ui.Tap(Ui.Named<Image>(audio, "imageClose"));

            RecordData record = await Save(form, "Caldaia con foto");
            // Only the first photo got a description, so the gallery photo is saved with an empty
            // one. ListURI keeps the add order, so index 1 holds the gallery bytes; the camera
            // photo is checked later over HTTP.
            Assert.Equal(new[] { "Caldaia", "" }, record.ListURI.Select(x => x.Description));
            Assert.Equal(new byte[] { 4, 5, 6 }, BackEnd.Store.Files[record.ListURI[1].Uri]);
            Assert.Equal(new byte[] { 7, 8, 9 }, BackEnd.Store.Files[record.ListVideo.Single().Uri]);
            Assert.Equal(wav, BackEnd.Store.Files[record.ListAudio.Single().Uri]);

            ListObjectSaved list = await Wait.ForPage<ListObjectSaved>();
            RecordCardView card = null;
            // The list is polled until a card with this description appears that is no longer
            // offline, and the lambda assigns it to card as a side effect.
            await Wait.For(() => (card = Ui.Named<StackLayout>(list, "stackRecord").Children.OfType<RecordCardView>().FirstOrDefault(x => x.Record.Object.Description == "Caldaia con foto" && !x.Record.IsOffline)) != null);
            Ui.Tap(card);
            form = await Wait.ForPage<MainPage>();

            photos = await OpenPanel<SliderPhotoView>(form, "imagePhoto");
            Assert.Equal("2", BadgeText(form, "badgePhoto"));
            Assert.Equal("Caldaia", Ui.Named<Entry>(photos, "entryDescription").Text);
            // Reopened from the server, the photo is shown by URI, and fetching that URI over HTTP
            // must return the camera bytes 1, 2, 3.
            Uri shown = ((UriImageSource)Ui.Descendants(photos).OfType<CachedImage>().Single().Source).Uri;
            using (HttpClient client = new HttpClient())
            {
                Assert.Equal(new byte[] { 1, 2, 3 }, await client.GetByteArrayAsync(shown));
            }
            Ui.Tap(Ui.Named<Image>(photos, "imageClose"));

            videos = await OpenPanel<SliderVideoView>(form, "imageVideo");
            // The panel fills each server video's Stream asynchronously, hence the wait for a
            // non-null Stream before the row is tapped.
            Assert.True(await Wait.For(() => videos.ListVideo.Count == 1 && videos.ListVideo[0].Stream != null));
            Ui.Tap(Ui.Descendants(Row(videos, videos.ListVideo.Single())).OfType<Label>().Single());
            VideoPlayerPopup player = await Wait.ForPopup<VideoPlayerPopup>();
            // For a server video the player is given the file name of the server Uri. The stream
            // holds the original 7, 8, 9, and nothing is queued in ListVideoToAdd.
            Assert.Equal(Path.GetFileName(record.ListVideo.Single().Uri), CrossMediaManager.Current.LastPlayed);
            Assert.Equal(new byte[] { 7, 8, 9 }, ((MemoryStream)videos.ListVideo.Single().Stream).ToArray());
            Assert.Empty(videos.ListVideoToAdd);
            Ui.Tap(Ui.Descendants(player).OfType<Image>().First());
            Ui.Tap(Ui.Named<Image>(videos, "videoClose"));

            audio = await OpenPanel<AudioView>(form, "imageAudio");
            Assert.Equal("1", BadgeText(form, "badgeAudio"));
            Ui.Tap(AudioIcon(audio, "Play"));
            // LoadedAudio can still be null before Play takes effect, so an empty array replaces
            // it during the wait.
            Assert.True(await Wait.For(() => wav.SequenceEqual(CrossSimpleAudioPlayer.LoadedAudio ?? new byte[0])));
        }

        [Fact]
        public async Task AnEditKeptOnThePhoneKeepsTheServersMediaAsReferencesAndSendsNoneAgain()
        {
            RecordData roma = BackEnd.Store.Records.Single(x => x.Description == "Intervento caldaia via Roma");
            // Before the app starts, the record gets two voice notes and one video on the server
            // under Media/rec-1/, each with bytes in Files, plus a granted GDPR1 consent.
            foreach (string name in new[] { "uno.wav", "due.wav", "caldaia.mp4" })
            {
                (name.EndsWith(".wav") ? roma.ListAudio : roma.ListVideo).Add(new CalbeVo.UriObject("Media/rec-1/" + name, DateTime.UtcNow, string.Empty, true));
                BackEnd.Store.Files["Media/rec-1/" + name] = Store.Wav(1);
            }
            roma.GDPR1 = true;
            roma.ListGDPRDetail = new List<CalbeVo.GDPRDetailObject> { new CalbeVo.GDPRDetailObject("GDPR1", "Privacy", true, string.Empty, DateTime.UtcNow) };
            StartApp();
            await OpenApp("Manutenzioni");
            StackLayout cards = Ui.Named<StackLayout>(await Wait.ForPage<ListObjectSaved>(), "stackRecord");
            await Wait.For(() => cards.Children.Count == 10);
            Ui.Tap(cards.Children.Cast<RecordCardView>().Single(x => x.Record.Object.Description == roma.Description));
            MainPage form = await Wait.ForPage<MainPage>();
            SliderVideoView videos = Ui.Field<SliderVideoView>(form, "VideoSlider");
            // Waiting for the video list's ItemsSource makes sure the server media have loaded
            // before editing begins.
            Assert.True(await Wait.For(() => Ui.Named<CollectionView>(videos, "collectionVideo").ItemsSource != null));

            Ui.Tap(Ui.Field<Image>(form, "imageEdit"));
            Ui.Descendants(form).OfType<Entry>().First(x => x.StyleId == "Descrizione").Text = "Caldaia rifatta";
            // With no network, saving keeps the record on the phone, shows the saved-locally
            // toast, and the record is read back through SqlLiteService.
            Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.None;
            Ui.Tap(Ui.Field<Image>(form, "imageSave"));
            Ui.Named<Button>(await Wait.ForPopup<ConfirmPopup>(), "buttonConfirm").SendClicked();
            Assert.True(await Wait.ForToast("Il record è stato salvato in locale."));
            EltaNia.Services.SavedRecord kept = EltaNia.Services.SqlLiteService.GetInstance.SelectRecord(roma.AppGuid, EltaNia.Services.Session.User.Guid, roma.RowKey);
            // Each kept media list is JSON of LocalMedia. The server items must stay as online
            // entries whose Path contains /api/Media/rec-1/: 2 photos, 2 voice notes and 1 video.
            foreach ((string list, int count) in new[] { (kept.ListPhoto, 2), (kept.ListAudio, 2), (kept.ListVideo, 1) })
            {
                Assert.Equal(count, JsonConvert.DeserializeObject<List<LocalMedia>>(list).Count(x => x.IsOnline && x.Path.Contains("/api/Media/rec-1/")));
            }
            Assert.Contains("Privacy", kept.ListGdpr);
            Assert.Empty(BackEnd.Store.Logs);

            // Restoring the network makes the app send the kept edit with no further action. The
            // server's counts staying at 2, 2 and 1 show the media were kept as references and not
            // uploaded again.
            Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet;
            Assert.True(await Wait.For(() => roma.Description == "Caldaia rifatta"));
            Assert.Equal(new[] { 2, 2, 1 }, new[] { roma.ListURI.Count, roma.ListAudio.Count, roma.ListVideo.Count });
        }

        [Fact]
        public async Task APanelAsksToEnableEditingOrSaysTheRecordCannotChange()
        {
            // Luigi's record can only be read; one of Mario's gets a photo on the server.
            BackEnd.Store.Apps.Single(x => x.App.Name == "Manutenzioni").App.ViewAllSave = CalbeVo.AppViewSave.Read;
            BackEnd.Store.Records.Single(x => x.Description == "Intervento caldaia via Roma").UserId = BackEnd.Store.UserByName("luigi.bianchi@example.com").Id;
            RecordData filtro = BackEnd.Store.Records.Single(x => x.Description == "Sostituzione filtro condizionatore");
            filtro.ListURI.Add(new CalbeVo.UriObject("Media/rec-2/filtro.jpg", DateTime.UtcNow, "Filtro", true));
            BackEnd.Store.Files["Media/rec-2/filtro.jpg"] = new byte[] { 1 };
            StartApp();
            await OpenApp("Manutenzioni");
            ListObjectSaved list = await Wait.ForPage<ListObjectSaved>();
            StackLayout cards = Ui.Named<StackLayout>(list, "stackRecord");
            await Wait.For(() => cards.Children.Count == 10);

            Ui.Tap(cards.Children.Cast<RecordCardView>().Single(x => x.Record.Object.Description == "Intervento caldaia via Roma"));
            MainPage form = await Wait.ForPage<MainPage>();
            SliderPhotoView photos = await OpenPanel<SliderPhotoView>(form, "imagePhoto");
            // For another user's record under read-only viewing, the add area is hidden and the
            // description is disabled. Tapping the entry anyway brings up the cannot-modify
            // prompt, after which the panel is shown again.
            Assert.False(Ui.Named<StackLayout>(photos, "stackAddPhoto").IsVisible);
            Assert.False(Ui.Named<Entry>(photos, "entryDescription").IsEnabled);
            Ui.Tap(Ui.Named<Entry>(photos, "entryDescription"));
            await Confirm("Non è possibile modificare il record");
            await Wait.ForPopup<SliderPhotoView>();
            Ui.Tap(Ui.Named<Image>(photos, "imageClose"));
            // imageCancel leaves the form for the list, where the second record is opened from the
            // same cards layout.
            Ui.Tap(Ui.Field<Image>(form, "imageCancel"));

            await Wait.ForPage<ListObjectSaved>();
            Ui.Tap(cards.Children.Cast<RecordCardView>().Single(x => x.Record.Object.Description == "Sostituzione filtro condizionatore"));
            form = await Wait.ForPage<MainPage>();
            SliderVideoView videos = await OpenPanel<SliderVideoView>(form, "imageVideo");
            // This record belongs to the current user, but editing starts off: adding stays
            // disabled until the enable prompt is confirmed. The enabling then carries over to the
            // photo panel.
            Assert.False(Ui.Named<Image>(videos, "buttonAddVideo").IsEnabled);
            Ui.Tap(Ui.Named<StackLayout>(videos, "stackAddVideo"));
            await Confirm("Al momento la modifica è disabilitata, vuoi abilitarla?");
            Assert.True(Ui.Named<Image>(videos, "buttonAddVideo").IsEnabled);
            Ui.Tap(Ui.Named<Image>(videos, "videoClose"));
            photos = await OpenPanel<SliderPhotoView>(form, "imagePhoto");
            Assert.True(Ui.Named<Entry>(photos, "entryDescription").IsEnabled);
            Ui.Named<Entry>(photos, "entryDescription").Text = "Filtro nuovo";
            Ui.Tap(Ui.Named<Image>(photos, "imageClose"));
            Ui.Tap(Ui.Field<Image>(form, "imageSave"));
            Ui.Named<Button>(await Wait.ForPopup<ConfirmPopup>(), "buttonConfirm").SendClicked();
            // Saving sends the new description of the photo already on the server, and the Store's
            // single photo entry takes it.
            Assert.True(await Wait.For(() => filtro.ListURI.Single().Description == "Filtro nuovo"));
        }
    }
}
