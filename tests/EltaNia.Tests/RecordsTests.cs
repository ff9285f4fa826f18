/*
 * These tests drive the app's records list through its controls and check what it shows against
 * the back end's store and the phone's local SQLite rows. KeepOnPhone writes an unsent local
 * record with a four-byte photo file. OpenWithPhoneRecord starts the app, seeds one such record
 * once the login page is up, and declines the upload prompt. Cards waits for the stackRecord
 * layout to hold a given number of cards and returns them. Each test then taps images, fills
 * entries and answers popups, and asserts on toasts, back-end records, local rows and cards.
 */
using CalbeVo;
using EltaNia.Model;
using EltaNia.Pages;
using EltaNia.Popup;
using EltaNia.Services;
using EltaNia.UIControls;
using Host;
using Newtonsoft.Json;
using Plugin.Calendars;
using Plugin.LocalNotifications;
using Rg.Plugins.Popup.Services;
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
    public class RecordsTests : AppTest
    {
        /// <summary>
        /// App key for local rows, used with the user key below. Every local insert and query in
        /// these tests passes this pair.
        /// </summary>
        private const string Manutenzioni = "9f1d2c3b-5a4e-4f60-8b7c-0d1e2f3a4b01";
        private const string Mario = "2a9e4c7d-61b0-4f3e-8d25-7c1a0b9e3f01";

        /// <summary>
        /// A record made on the phone and not sent yet, with a photo.
        /// </summary>
        private string KeepOnPhone(string description)
        {
            // The photo is a real file under DataFolder, so its four bytes can be compared later
            // with what the back end serves for the uploaded image. The file name comes from the
            // description, so each call needs its own description to get its own file.
            string photo = Path.Combine(DataFolder, description + ".jpg");
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3, 4 });
            // A fresh GUID is the local row key. It is returned so that a caller can fetch the
            // same row again with SelectRecord.
            string rowKey = Guid.NewGuid().ToString();
            // The form is an empty serialized PageList with no positions. The SavedObject is
            // itself serialized as the row's JSON content, so the description sits inside that
            // nested JSON.
            SavedObject saved = new SavedObject(DateTime.Now, description, JsonConvert.SerializeObject(new PageList()), new List<PositionObject>(), "mario.rossi@example.com");
            // One local photo with caption Caldaia. The second argument is read back later as
            // IsOnline, so false marks a file still on the phone. After upload, the caption must
            // match the server record's ListURI description.
            string photos = JsonConvert.SerializeObject(new List<LocalMedia> { new LocalMedia(photo, false, DateTime.Now, "Caldaia") });
            // The remaining lists are empty JSON arrays. The upsert writes straight to the phone
            // database, so the row exists before the app is opened.
            SqlLiteService.GetInstance.UpsertRecord(new SavedRecord(Manutenzioni, Mario, JsonConvert.SerializeObject(saved), rowKey, photos, "[]", "[]", "[]", "[]", true, false, false, "[]", "", ""));
            return rowKey;
        }

        /// <summary>
        /// The bool from Wait.For is not checked. If the count never arrives, the current children
        /// are returned and the caller's assertions decide. Any child that is not a RecordCardView
        /// would throw at the cast.
        /// </summary>
        private static async Task<List<RecordCardView>> Cards(ListObjectSaved page, int count)
        {
            await Wait.For(() => Ui.Named<StackLayout>(page, "stackRecord").Children.Count == count);
            return Ui.Named<StackLayout>(page, "stackRecord").Children.Cast<RecordCardView>().ToList();
        }

        /// <summary>
        /// Opens the app with a record on the phone, answering "No" to sending it at once.
        /// </summary>
        private async Task<ListObjectSaved> OpenWithPhoneRecord(string description)
        {
            StartApp();
            await Wait.ForPage<LoginPage>();
            // Seeding after the login page appears means the app's start-up has already run before
            // the row exists.
            KeepOnPhone(description);
            await OpenApp("Manutenzioni");
            // An unsent local row makes the app ask whether to upload local records before the
            // list opens. The question text is compared word for word.
            ConfirmPopup ask = await Wait.ForPopup<ConfirmPopup>();
            Assert.Equal("Sono presenti dei record in locale, vuoi caricarli sul server?", Ui.Named<Label>(ask, "labelText").Text);
            // buttonDelete is the negative answer, so the row stays on the phone and shows up
            // among the cards.
            Ui.Named<Button>(ask, "buttonDelete").SendClicked();
            return await Wait.ForPage<ListObjectSaved>();
        }

        [Fact]
        public async Task TheListShowsThePhonesAndTheServersRecordsTenAPage()
        {
            ListObjectSaved page = await OpenWithPhoneRecord("Nota dal telefono");
            // 11 cards: the one phone record plus a first page of ten server records.
            List<RecordCardView> cards = await Cards(page, 11);

            // The phone record is placed before the server records.
            Assert.True(cards[0].Record.IsOffline);
            Assert.Equal("Nota dal telefono", cards[0].Record.Object.Description);
            Assert.Equal("Intervento caldaia via Roma", cards[1].Record.Object.Description);
            // The server counter reads 12 and the offline counter reads 1, so two server records
            // are left off the first page.
            Assert.Equal("12", Ui.Named<Label>(page, "labelCounter").Text);
            Assert.Equal("1", Ui.Named<Label>(page, "labelCounterOffline").Text);
            // The footer with the load-more image stays visible while server records remain
            // unloaded.
            Assert.True(Ui.Named<StackLayout>(page, "stackFooter").IsVisible);

            Ui.Tap(Ui.Named<Image>(page, "imageScrollMore"));
            // Loading more appends the last two server records, giving 1 + 12 = 13 cards. The
            // footer then hides because nothing is left to load.
            cards = await Cards(page, 13);
            Assert.Equal("Riparazione tapparella", cards.Last().Record.Object.Description);
            Assert.False(Ui.Named<StackLayout>(page, "stackFooter").IsVisible);

            // Tapping a card's body opens the form. MainPage.currentObject holds the record that
            // was tapped.
            Ui.Tap(cards[1]);
            MainPage form = await Wait.ForPage<MainPage>();
            Assert.Equal("Intervento caldaia via Roma", MainPage.currentObject.Object.Description);
        }

        [Fact]
        public async Task FiltersAreCheckedKeptOrDropped()
        {
            // No phone row is seeded here, so no upload prompt appears and the first page is
            // exactly ten server cards.
            StartApp();
            await OpenApp("Manutenzioni");
            ListObjectSaved page = await Wait.ForPage<ListObjectSaved>();
            await Cards(page, 10);
            Ui.Tap(Ui.Named<Image>(page, "imageFilter"));
            Entry text = Ui.Named<Entry>(page, "entryFilter");

            // A single character is refused with a toast asking for at least two.
            text.Text = "c";
            Ui.Tap(Ui.Named<Image>(page, "imageSearch"));
            Assert.True(await Wait.ForToast("Inserire almeno 2 caratteri per la ricerca."));
            text.Text = "caldaia";
            // The text and a from-date sixty days back leave four cards. Contains is
            // case-sensitive, so each of the four must hold the lowercase word.
            Ui.Named<DatePicker>(page, "dateFilterFrom").Date = DateTime.Now.AddDays(-60);
            Ui.Tap(Ui.Named<Image>(page, "imageSearch"));
            Assert.Equal(4, (await Cards(page, 4)).Count(x => x.Record.Object.Description.Contains("caldaia")));

            // With filters set, tapping the filter image asks whether to keep them. Confirming
            // shows the badge and leaves the four results.
            Ui.Tap(Ui.Named<Image>(page, "imageFilter"));
            ConfirmPopup keep = await Wait.ForPopup<ConfirmPopup>();
            Assert.Equal("Vuoi mantenere i filtri impostati?", Ui.Named<Label>(keep, "labelText").Text);
            Ui.Named<Button>(keep, "buttonConfirm").SendClicked();
            Assert.True(await Wait.For(() => Ui.Named<Frame>(page, "badgeFilter").IsVisible));
            Assert.Equal(4, (await Cards(page, 4)).Count);

            Ui.Tap(Ui.Named<Image>(page, "imageFilter"));
            // Only the second of these two taps is followed by the keep-filters question.
            // Answering with buttonDelete drops the filters, brings back ten cards and empties the
            // text entry.
            Ui.Tap(Ui.Named<Image>(page, "imageFilter"));
            keep = await Wait.ForPopup<ConfirmPopup>();
            Ui.Named<Button>(keep, "buttonDelete").SendClicked();
            await Cards(page, 10);
            Assert.Equal(string.Empty, text.Text);
        }

        [Fact]
        public async Task ARecordIsDeletedFromThePhoneOrFromTheServer()
        {
            ListObjectSaved page = await OpenWithPhoneRecord("Da cancellare");
            List<RecordCardView> cards = await Cards(page, 11);

            // Card 0 is the phone record. Deleting it removes the local row, which leaves the ten
            // server cards.
            Ui.Tap(Ui.Named<Image>(cards[0], "imageDelete"));
            Ui.Named<Button>(await Wait.ForPopup<ConfirmPopup>(), "buttonConfirm").SendClicked();
            Assert.True(await Wait.ForToast("Record eliminato con successo"));
            Assert.Empty(SqlLiteService.GetInstance.SelectRecords(Manutenzioni, Mario));
            cards = await Cards(page, 10);

            // The same success toast is expected again, so clearing the list keeps the first
            // deletion's toast from satisfying the next wait.
            PhoneHost.Toasts.Clear();
            // Card 0 is now the first server record. Deleting it removes it from the back-end
            // store, and the next server record moves to the top.
            Ui.Tap(Ui.Named<Image>(cards[0], "imageDelete"));
            Ui.Named<Button>(await Wait.ForPopup<ConfirmPopup>(), "buttonConfirm").SendClicked();
            Assert.True(await Wait.ForToast("Record eliminato con successo"));
            Assert.DoesNotContain(BackEnd.Store.Records, x => x.Description == "Intervento caldaia via Roma");
            Assert.True(await Wait.For(() => (Ui.Named<StackLayout>(page, "stackRecord").Children[0] as RecordCardView).Record.Object.Description == "Sostituzione filtro condizionatore"));
        }

        [Fact]
        public async Task PhoneRecordsAreUploadedWithTheirPhotosAndComeBackFromTheServer()
        {
            ListObjectSaved page = await OpenWithPhoneRecord("Caldaia nuova");
            await Cards(page, 11);

            // Uploading all sends the phone record. The test waits for it to appear in the store
            // and then for the local row to be gone.
            Ui.Tap(Ui.Named<Image>(page, "imageUploadAll"));
            Assert.True(await Wait.For(() => BackEnd.Store.Records.Any(x => x.Description == "Caldaia nuova")));
            RecordData record = BackEnd.Store.Records.Single(x => x.Description == "Caldaia nuova");
            Assert.Equal("Caldaia", record.ListURI.Single().Description);
            Assert.True(await Wait.For(() => SqlLiteService.GetInstance.SelectRecords(Manutenzioni, Mario).Count == 0));
            RecordCardView uploaded = null;
            // The card is matched by description and by being online, since the uploaded record
            // returns as a server card. The lambda also stores the match in uploaded for the
            // download below.
            Assert.True(await Wait.For(() => (uploaded = Ui.Named<StackLayout>(page, "stackRecord").Children.OfType<RecordCardView>().FirstOrDefault(x => x.Record.Object.Description == "Caldaia nuova" && !x.Record.IsOffline)) != null));
            using (HttpClient client = new HttpClient())
            {
                // The image URI of the uploaded card serves back the same four bytes that
                // KeepOnPhone wrote.
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, await client.GetByteArrayAsync(uploaded.Record.ListImages.Single().Uri));
            }

            // Coming back online sends what was kept on the phone meanwhile.
            KeepOnPhone("Caldaia vecchia");
            // Going to None first makes the next assignment a change back to Internet. After it,
            // the new local row is expected on the server, with its local copy removed.
            Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.None;
            Xamarin.Essentials.Connectivity.NetworkAccess = Xamarin.Essentials.NetworkAccess.Internet;
            Assert.True(await Wait.For(() => BackEnd.Store.Records.Any(x => x.Description == "Caldaia vecchia")));
            Assert.True(await Wait.For(() => SqlLiteService.GetInstance.SelectRecords(Manutenzioni, Mario).Count == 0));
        }

        [Fact]
        public async Task AnsweringYesSendsThePhonesRecordsBeforeTheListOpens()
        {
            StartApp();
            await Wait.ForPage<LoginPage>();
            KeepOnPhone("Inviata all'apertura");
            await OpenApp("Manutenzioni");
            // Confirming the prompt uploads the row before the list page appears.
            Ui.Named<Button>(await Wait.ForPopup<ConfirmPopup>(), "buttonConfirm").SendClicked();

            ListObjectSaved page = await Wait.ForPage<ListObjectSaved>();
            // By the time the list is showing, the store holds the record with its photo caption
            // and no local row remains.
            Assert.Equal("Caldaia", BackEnd.Store.Records.Single(x => x.Description == "Inviata all'apertura").ListURI.Single().Description);
            Assert.Empty(SqlLiteService.GetInstance.SelectRecords(Manutenzioni, Mario));
            // Ten cards only: the uploaded record now counts among the server records, and the
            // phone has none left.
            Assert.Contains((await Cards(page, 10)), x => x.Record.Object.Description == "Inviata all'apertura");
        }

        [Fact]
        public async Task ARefusedUploadKeepsEachPhoneRecordWholeWithMediaOfItsOwn()
        {
            StartApp();
            await Wait.ForPage<LoginPage>();
            // The row key returned by KeepOnPhone fetches the first record so it can be edited and
            // written back.
            SavedRecord first = SqlLiteService.GetInstance.SelectRecord(Manutenzioni, Mario, KeepOnPhone("Prima"));
            KeepOnPhone("Seconda");
            // An online photo under the back end's API address is added beside the local one, so
            // this record carries one photo of each kind.
            string online = BackEnd.ApiAddress + "Media/rec-1/caldaia.jpg";
            List<LocalMedia> photos = JsonConvert.DeserializeObject<List<LocalMedia>>(first.ListPhoto);
            photos.Add(new LocalMedia(online, true, DateTime.Now, "Caldaia"));
            first.ListPhoto = JsonConvert.SerializeObject(photos);
            // The photo-update list gives the online photo a caption. The test checks at the end
            // that it lands in the photo slider and not the video one.
            first.ListPhotoUpdate = JsonConvert.SerializeObject(new List<FileDescription> { new FileDescription(online, "Caldaia vecchia") });
            first.StateId = "2";
            first.StateDescription = "Chiuso";
            // The form comes from the first server record's AppContent with the description
            // replaced, so this row holds a full form instead of the empty page list.
            SavedObject form = JsonConvert.DeserializeObject<SavedObject>(BackEnd.Store.Records[0].AppContent);
            form.Description = "Prima";
            first.JsonContent = JsonConvert.SerializeObject(form);
            SqlLiteService.GetInstance.UpsertRecord(first);
            await LogIn("mario.rossi@example.com", "Password1!");
            ListAppPage apps = await Wait.ForPage<ListAppPage>();
            // The app list shows two app cards for the logged-in user.
            await Cards(apps, 2);

            // Meanwhile the app is taken from Mario on the server, which then refuses his records.
            BackEnd.Store.AppUsers.RemoveAll(x => x.UserId == 1 && x.AppId == 1);
            Ui.Tap(Ui.Label(apps, "Manutenzioni"));
            // Confirming the prompt sends both local rows at opening, while the server refuses
            // them.
            Ui.Named<Button>(await Wait.ForPopup<ConfirmPopup>(), "buttonConfirm").SendClicked();
            ListObjectSaved page = await Wait.ForPage<ListObjectSaved>();
            // The resend at the opening and the upload of the list are both refused.
            Assert.True(await Wait.For(() => PhoneHost.Toasts.Count(x => x == "Il record è stato salvato in locale.") == 2));
            Ui.Tap(Ui.Named<Image>(page, "imageUploadAll"));
            // The second attempt adds 2 more refusal toasts, for a total of 2 × 2 = 4.
            Assert.True(await Wait.For(() => PhoneHost.Toasts.Count(x => x == "Il record è stato salvato in locale.") == 4));

            // Both rows are kept. Each local photo file still exists and the two paths differ, so
            // neither refusal moved or shared the other's file.
            List<SavedRecord> kept = SqlLiteService.GetInstance.SelectRecords(Manutenzioni, Mario);
            Assert.Equal(2, kept.Count);
            List<List<LocalMedia>> media = kept.Select(x => JsonConvert.DeserializeObject<List<LocalMedia>>(x.ListPhoto)).ToList();
            Assert.All(media, x => Assert.True(File.Exists(x.Single(y => !y.IsOnline).Path)));
            Assert.NotEqual(media[0].Single(x => !x.IsOnline).Path, media[1].Single(x => !x.IsOnline).Path);
            // The edited row keeps its online photo, its state and its photo caption, and its
            // video captions stay an empty list.
            first = kept.Single(x => x.Id == first.Id);
            Assert.Contains(JsonConvert.DeserializeObject<List<LocalMedia>>(first.ListPhoto), x => x.IsOnline && x.Path == online);
            Assert.Equal("Chiuso", first.StateDescription);
            Assert.Contains("Caldaia vecchia", first.ListPhotoUpdate);
            Assert.Equal("[]", first.ListVideoUpdate);

            // Opened again, the record's photo captions are not taken for video ones.
            List<RecordCardView> cards = await Cards(page, 2);
            // The card is matched through IdRecordOffline against the local row's Id.
            Ui.Tap(cards.Single(x => x.Record.IdRecordOffline == first.Id));
            MainPage opened = await Wait.ForPage<MainPage>();
            // The caption turns up among the photo slider's updates, and the video slider's list
            // stays empty.
            Assert.Equal("Caldaia vecchia", Ui.Field<SliderPhotoView>(opened, "PhotoSlider").ListPhotoToUpdate.Single().Description);
            Assert.Empty(Ui.Field<SliderVideoView>(opened, "VideoSlider").ListVideoToUpdate);
        }

        [Fact]
        public async Task AReminderIsALocalNotificationOrACalendarEvent()
        {
            // The calendar plugin's list is reset to one editable calendar, so the picker later
            // offers exactly one item.
            CrossCalendars.Calendars.Clear();
            CrossCalendars.Calendars.Add(new Plugin.Calendars.Abstractions.Calendar { Name = "Lavoro", ExternalID = "cal-1", CanEditEvents = true });
            StartApp();
            await OpenApp("Manutenzioni");
            ListObjectSaved page = await Wait.ForPage<ListObjectSaved>();
            RecordCardView card = (await Cards(page, 10))[0];

            Ui.Tap(Ui.Named<Image>(card, "imageCalendar"));
            NotificationPopup popup = await Wait.ForPopup<NotificationPopup>();
            Button save = Ui.Named<Button>(popup, "buttonSave");
            // Saving with empty fields is refused with a toast.
            save.SendClicked();
            Assert.True(await Wait.ForToast("Compilare tutti i campi"));
            Ui.Named<Entry>(popup, "entryTitle").Text = "Richiamare il cliente";
            Ui.Named<DatePicker>(popup, "datePicker").Date = DateTime.Today.AddDays(1);
            save.SendClicked();
            // A title and tomorrow's date produce a local notification. The card at the top then
            // shows a notification count of 1.
            Assert.True(await Wait.For(() => CrossLocalNotifications.Shown.Any(x => x.Title == "Richiamare il cliente")));
            Assert.True(await Wait.For(() => (Ui.Named<StackLayout>(page, "stackRecord").Children[0] as RecordCardView)?.Record.CountNotification == 1));

            // The card is fetched from the layout again instead of reusing card, so the tap goes
            // to whatever card 0 is now.
            Ui.Tap(Ui.Named<Image>((RecordCardView)Ui.Named<StackLayout>(page, "stackRecord").Children[0], "imageCalendar"));
            popup = await Wait.ForPopup<NotificationPopup>();
            Ui.Named<Entry>(popup, "entryTitle").Text = "Sopralluogo";
            // With the switch on, the picker is filled with the one calendar. Saving with index 0
            // adds an event to that calendar instead of a notification.
            Ui.Named<Switch>(popup, "switchSaveCalendar").IsToggled = true;
            Assert.True(await Wait.For(() => Ui.Named<Picker>(popup, "pickerCalendar").ItemsSource?.Count == 1));
            Ui.Named<Picker>(popup, "pickerCalendar").SelectedIndex = 0;
            Ui.Named<Button>(popup, "buttonSave").SendClicked();
            Assert.True(await Wait.ForToast("Evento salvato nel calendario"));
            Assert.Equal("Lavoro", CrossCalendars.AddedEvents.Single(x => x.Event.Name == "Sopralluogo").Calendar.Name);
        }

        [Fact]
        public async Task AWizardAppsActionsOpenANewRecordOrAFoundOne()
        {
            StartApp();
            await OpenApp("Sopralluoghi");
            ListObjectSaved page = await Wait.ForPage<ListObjectSaved>();
            Grid actions = Ui.Named<Grid>(page, "gridCustomAction");
            // This app shows two custom actions: index 1 searches for a record and index 0 opens a
            // new one.
            await Wait.For(() => actions.Children.Count == 2);

            Ui.Tap((View)actions.Children[1]);
            SelectRecordPopup select = await Wait.ForPopup<SelectRecordPopup>();
            Ui.Named<Entry>(select, "entrySearch").Text = "Mil";
            // The search button is reached as the last logical child of the entry's grandparent.
            // Three characters are refused with a toast asking for at least four.
            Ui.Tap(Ui.Named<Entry>(select, "entrySearch").Parent.Parent.LogicalChildren.OfType<View>().Last());
            Assert.True(await Wait.ForToast("Inserire almeno 4 caratteri"));
            Ui.Named<Entry>(select, "entrySearch").Text = "Milano";
            Ui.Tap(Ui.Named<Entry>(select, "entrySearch").Parent.Parent.LogicalChildren.OfType<View>().Last());
            ListView found = Ui.Named<ListView>(select, "listView");
            Assert.True(await Wait.For(() => found.IsVisible));
            // Tapping row 0 of the results opens that record in the form.
            found.NotifyRowTapped(0, null);
            await Wait.ForPage<MainPage>();
            Assert.Equal("Sopralluogo cantiere Milano", MainPage.currentObject.Object.Description);
            // The form was pushed as a modal page, so it is popped to return to the list.
            await Application.Current.MainPage.Navigation.PopModalAsync();

            // Every popup still open is closed before the other action is tapped.
            await PopupNavigation.Instance.PopAllAsync();
            Ui.Tap((View)actions.Children[0]);
            await Wait.ForPage<MainPage>();
            // A new record has no row key yet.
            Assert.True(string.IsNullOrEmpty(MainPage.currentObject.RowKey));
        }

        [Fact]
        public async Task LeavingTheAppForgetsItAndShowsTheAppList()
        {
            StartApp();
            await OpenApp("Manutenzioni");
            ListObjectSaved page = await Wait.ForPage<ListObjectSaved>();
            Ui.Tap(Ui.Named<Image>(page, "imageCloseApp"));

            Assert.NotNull(await Wait.ForPage<ListAppPage>());
            // Closing the app returns to the app list and leaves CODE in secure storage as an
            // empty string.
            Assert.Equal(string.Empty, await Xamarin.Essentials.SecureStorage.GetAsync("CODE"));
        }
    }
}
