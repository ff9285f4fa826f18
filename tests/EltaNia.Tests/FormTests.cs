/*
 * Runs the Manutenzioni app end to end against the per-test back end, through its record list and
 * its two-page record form. Private helpers open the list or a record and find controls by field
 * name. They read a field's value from the form model in Session.Pages, not from the control, and
 * answer confirm and picker popups. ChangeForm rewrites the form JSON in the back end's store, so
 * it must run before the app loads the form; each test that uses it calls it before NewRecord.
 * Saves are checked on the store's records.
 */
using CalbeVo;
using EltaNia.CustomRenderer;
using EltaNia.Helpers;
using EltaNia.Pages;
using EltaNia.Popup;
using EltaNia.Services;
using EltaNia.UIControls;
using Host;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace EltaNia.Tests
{
    /// <summary>
    /// The form of the Manutenzioni app (data.json): two pages of every field type.
    /// </summary>
    public class FormTests : AppTest
    {
        /// <summary>
        /// The record list loads in pages, and the tests expect ten cards before any further
        /// loading.
        /// </summary>
        private async Task<ListObjectSaved> OpenRecords()
        {
            StartApp();
            await OpenApp("Manutenzioni");
            ListObjectSaved page = await Wait.ForPage<ListObjectSaved>();
            await Wait.For(() => Ui.Named<StackLayout>(page, "stackRecord").Children.Count == 10);
            return page;
        }

        /// <summary>
        /// card is the index of the child in stackRecord, so it must be below the ten loaded cards.
        /// </summary>
        private async Task<MainPage> OpenRecord(int card)
        {
            ListObjectSaved records = await OpenRecords();
            Ui.Tap((View)Ui.Named<StackLayout>(records, "stackRecord").Children[card]);
            return await Wait.ForPage<MainPage>();
        }

        /// <summary>
        /// A field's control carries the field's name.
        /// </summary>
        private static T Field<T>(Element root, string name) where T : Element => Ui.Descendants(root).OfType<T>().FirstOrDefault(x => x.StyleId == name);

        /// <summary>
        /// A field's name can mark more than one StackLayout. The one sitting directly in a Grid is
        /// taken as the field's container, whose visibility and children the tests check.
        /// </summary>
        private static StackLayout Container(Element root, string name) => Ui.Descendants(root).OfType<StackLayout>().First(x => x.StyleId == name && x.Parent is Grid);

        /// <summary>
        /// Reads the stored value of the named field from the form model, so it reflects what a
        /// save would keep, whatever the page now shows.
        /// </summary>
        private static string Value(string name) => ObjectCreater.Instance.GetValueOfComponent(name, Session.Pages.Objects);

        private static bool Shows(Element root, string text) => Ui.Descendants(root).OfType<Label>().Any(x => x.Text == text);

        private static void TapIcon(MainPage page, string name) => Ui.Tap(Ui.Field<Image>(page, name));

        /// <summary>
        /// Checks the popup's text before answering: yes taps buttonConfirm, no taps buttonDelete.
        /// </summary>
        private static async Task Answer(string text, bool yes)
        {
            ConfirmPopup confirm = await Wait.ForPopup<ConfirmPopup>();
            Assert.Equal(text, Ui.Named<Label>(confirm, "labelText").Text);
            Ui.Named<Button>(confirm, yes ? "buttonConfirm" : "buttonDelete").SendClicked();
        }

        /// <summary>
        /// The search must narrow the list to exactly one row. Waiting for the popup stack to empty
        /// makes sure the choice has been applied before the caller asserts the value.
        /// </summary>
        private static async Task Pick(string search, string listName)
        {
            EltaNia.Popup.PickerPopup picker = await Wait.ForPopup<EltaNia.Popup.PickerPopup>();
            Ui.Named<Entry>(picker, "entrySearch").Text = search;
            ListView list = Ui.Named<ListView>(picker, listName);
            Assert.Single(list.ItemsSource.Cast<object>());
            list.NotifyRowTapped(0, null);
            await Wait.For(() => PopupNavigation.Instance.PopupStack.Count == 0);
        }

        /// <summary>
        /// Taps must reach the row's own view, where its gesture recognizers sit, not the cell.
        /// </summary>
        private static View Row(ListView list, int index) => ((ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[index]).View;

        /// <summary>
        /// Changes the Manutenzioni app's form, as its developer would.
        /// </summary>
        private void ChangeForm(string from, string to)
        {
            // Plain string replacement changes every occurrence of from. If from is absent, the
            // form stays as it was and the test's later asserts fail.
            CalbeVo.App app = BackEnd.Store.Apps.Single(x => x.App.Name == "Manutenzioni").App;
            app.AppContent = app.AppContent.Replace(from, to);
        }

        [Fact]
        public async Task ANewRecordShowsItsFirstPageWithEveryFieldForTheUsersRole()
        {
            // A field may carry a style expression, which the new record's copy of the form keeps.
            ChangeForm("\"Label\":\"Descrizione\",", "\"Label\":\"Descrizione\",\"ObjectExpression\":{\"Id\":1,\"StyleIdToRefer\":\"#Descrizione\",\"Objects\":[]},");
            // The added expression must not stop the new record's form from building. The asserts
            // below still see every field.
            MainPage page = await NewRecord();

            Assert.Equal("1 / 2", Ui.Field<Label>(page, "labelIndexPage").Text);
            Assert.True(Shows(page, "Descrizione *"));
            Assert.True(Shows(page, "Tipo *"));
            Assert.True(Shows(page, "Urgente"));
            // "Nota interna" is in the form but does not show for this user's role.
            Assert.False(Shows(page, "Nota interna"));
            Assert.Equal("Scrivi la descrizione", Field<Entry>(page, "Descrizione").Placeholder);
            Assert.True(Field<Entry>(page, "Codice").IsPassword);
            // An empty date field starts at today.
            Assert.Equal(DateTime.Today, Field<NullableDatePicker>(page, "Data").NullableDate);
            Assert.Equal(new[] { "Guasto", "Manutenzione", "Verifica" }, Field<Picker>(page, "Tipo").ItemsSource.Cast<string>());
            Assert.Equal(3, ((ITemplatedItemsView<Cell>)Field<ListView>(page, "Materiali")).TemplatedItems.Count);
            // The slider's default lands in the model as the string "1".
            Assert.Equal("1", Value("Priorita"));
            Assert.NotNull(Field<ZoomImage>(page, "Logo").Source);
        }

        [Fact]
        public async Task AnOpenedRecordIsReadOnlyUntilEditingIsEnabled()
        {
            MainPage page = await OpenRecord(0);
            Assert.Equal("Intervento caldaia via Roma", Field<Entry>(page, "Descrizione").Text);
            Assert.Equal("Aperto", Ui.Field<Label>(page, "labelState").Text);
            // The badge counts this record's photos, two in the stored data.
            Assert.Equal("2", Ui.Named<Label>(Ui.Field<Badge>(page, "badgePhoto"), "labelNumber").Text);
            // An opened record starts read-only. Tapping the form asks to enable editing, and the
            // flag only turns true after the popup's confirm, hence the wait.
            Assert.False(page.IsComponentsEnabled);

            Ui.Tap(Ui.Field<StackLayout>(page, "testLayout"));
            await Answer("Al momento la modifica è disabilitata, vuoi abilitarla?", true);
            Assert.True(await Wait.For(() => page.IsComponentsEnabled));
        }

        [Fact]
        public async Task ARecordPastItsDaysForChangesShowsTheLock()
        {
            ListObjectSaved records = await OpenRecords();
            // Scrolling for more adds two cards. The twelfth card, at index 11, is past its days
            // for changes.
            Ui.Tap(Ui.Named<Image>(records, "imageScrollMore"));
            await Wait.For(() => Ui.Named<StackLayout>(records, "stackRecord").Children.Count == 12);
            Ui.Tap((View)Ui.Named<StackLayout>(records, "stackRecord").Children[11]);
            MainPage page = await Wait.ForPage<MainPage>();

            Assert.True(Ui.Field<Image>(page, "imageLock").IsVisible);
            Assert.False(Ui.Field<Image>(page, "imageEdit").IsVisible);
            Ui.Tap(Ui.Field<StackLayout>(page, "testLayout"));
            // Because of the lock, the tap shows a message instead of asking to enable editing.
            Assert.Equal("Non è possibile modificare il record", Ui.Named<Label>(await Wait.ForPopup<ConfirmPopup>(), "labelText").Text);
        }

        [Fact]
        public async Task EditsAreMarkedUndoneOrLeftOnlyAfterAsking()
        {
            MainPage page = await OpenRecord(0);
            TapIcon(page, "imageEdit");
            Field<Entry>(page, "Descrizione").Text = "Intervento caldaia via Milano";
            // Any edit shows the modified label.
            Assert.True(Ui.Field<Label>(page, "labelIsModified").IsVisible);

            TapIcon(page, "imageUndo");
            await Answer("Vuoi annullare le modifiche senza salvare?", true);
            // The page rebuilds after undo, so the entry can be briefly missing, hence the null
            // check.
            Assert.True(await Wait.For(() => Field<Entry>(page, "Descrizione")?.Text == "Intervento caldaia via Roma"));
            // Undo also turns editing off again.
            Assert.False(page.IsComponentsEnabled);

            TapIcon(page, "imageEdit");
            Field<Entry>(page, "Descrizione").Text = "Intervento caldaia via Torino";
            TapIcon(page, "imageCancel");
            await Answer("Sei sicuro di voler uscire senza salvare?", true);
            Assert.NotNull(await Wait.ForPage<ListObjectSaved>());
            // Leaving without saving leaves the store's record untouched.
            Assert.Equal("Intervento caldaia via Roma", BackEnd.Store.Records[0].Description);
        }

        [Fact]
        public async Task PagingRebuildsThePageAndHidesTheArrowsAtTheEnds()
        {
            MainPage page = await NewRecord();
            Assert.False(Ui.Field<Image>(page, "imagePrevPage").IsVisible);
            Field<Entry>(page, "Descrizione").Text = "Pompa";

            // Paging rebuilds the page, so only page-two controls exist afterwards and Descrizione
            // is gone.
            TapIcon(page, "imageNextPage");
            Assert.Equal("2 / 2", Ui.Field<Label>(page, "labelIndexPage").Text);
            Assert.False(Ui.Field<Image>(page, "imageNextPage").IsVisible);
            Assert.NotNull(Field<Editor>(page, "Note"));
            Assert.Null(Field<Entry>(page, "Descrizione"));

            TapIcon(page, "imagePrevPage");
            Assert.Equal("1 / 2", Ui.Field<Label>(page, "labelIndexPage").Text);
            // "Pompa" comes back after paging, so typed values live in the model, not only in the
            // controls.
            Assert.Equal("Pompa", Field<Entry>(page, "Descrizione").Text);

            // Another new record starts again on the first page.
            TapIcon(page, "imageNextPage");
            // The form is left while on page two, so the next new record shows whether the page
            // index is reset.
            TapIcon(page, "imageCancel");
            await Answer("Sei sicuro di voler uscire senza salvare?", true);
            ListObjectSaved records = await Wait.ForPage<ListObjectSaved>();
            Ui.Tap(Ui.Named<Image>(records, "imageAdd"));
            page = await Wait.ForPage<MainPage>();
            Assert.Equal("1 / 2", Ui.Field<Label>(page, "labelIndexPage").Text);
        }

        [Fact]
        public async Task SavingChecksRulesRegexesAndPrimaryFieldsAndConditionsCommandFields()
        {
            // The condition commands a second field first, with another action.
            ChangeForm("\"CommandedObjects\":[{", "\"CommandedObjects\":[{\"Object\":\"Codice\",\"ConditionType\":\"Equals\",\"Condition\":\"true\",\"Action\":\"ReadOnly\"},{");
            // The added command makes Codice read-only while its condition holds, so Codice
            // follows Urgente alongside Motivo.
            MainPage page = await NewRecord();
            // The save checks run one at a time and stop at the first failure. An empty
            // Descrizione fails its rule, "Pompa 2" fails the letters-only regex, and then the
            // required primary field Tipo is named with its page.
            TapIcon(page, "imageSave");
            Assert.True(await Wait.ForToast("La descrizione è obbligatoria"));
            Field<Entry>(page, "Descrizione").Text = "Pompa 2";
            TapIcon(page, "imageSave");
            Assert.True(await Wait.ForToast("Solo lettere"));
            Field<Entry>(page, "Descrizione").Text = "Pompa";
            TapIcon(page, "imageSave");
            Assert.True(await Wait.ForToast("Il campo Tipo in pagina 1 è obbligatorio"));

            StackLayout motivo = Container(page, "Motivo");
            // The enabling is checked on the entry's grandparent, which is where the read-only
            // action shows.
            VisualElement codice = (VisualElement)Field<Entry>(page, "Codice").Parent.Parent;
            Assert.False(motivo.IsVisible);
            Assert.False(codice.IsEnabled);
            // Toggling Urgente shows Motivo and enables Codice, and toggling it back undoes both.
            Field<Switch>(page, "Urgente").IsToggled = true;
            Assert.True(motivo.IsVisible);
            Assert.True(codice.IsEnabled);
            Field<Switch>(page, "Urgente").IsToggled = false;
            Assert.False(motivo.IsVisible);
            Assert.False(codice.IsEnabled);

            // Picking the first Regione option narrows Provincia's options to Milano and Bergamo.
            Ui.Tap(Ui.Descendants(Container(page, "Regione")).OfType<CustomStackPicker>().First());
            Assert.Equal(new[] { "Milano", "Bergamo" }, Ui.Descendants(Container(page, "Provincia")).OfType<CustomStackPicker>().Select(x => x.Children.OfType<Label>().First().Text));
        }

        [Fact]
        public async Task PickersOpenTheirValuesSearchAndSetOne()
        {
            MainPage page = await NewRecord();
            // Tipo has a fixed value list, so its popup fills listViewFixed.
            Ui.Tap(Field<Picker>(page, "Tipo"));
            await Pick("ver", "listViewFixed");
            Assert.Equal("Verifica", Value("Tipo"));

            // Picking the last Regione option first sets the region whose provinces include Roma.
            // The image in Provincia's container then opens its custom list.
            Ui.Tap(Ui.Descendants(Container(page, "Regione")).OfType<CustomStackPicker>().Last());
            Ui.Tap(Ui.Descendants(Container(page, "Provincia")).OfType<CustomImage>().First());
            await Pick("rom", "listViewCustom");
            // A custom pick is stored as JSON of a DictionaryAppCustomValues, not as plain text.
            Assert.Equal("Roma", JsonConvert.DeserializeObject<DictionaryAppCustomValues>(Value("Provincia")).Value);
        }

        [Fact]
        public async Task TheScannerFillsItsField()
        {
            // ScannedText is static and read when the scanner opens. It is set before the tap and
            // cleared at the end so later tests do not inherit it.
            ZXing.Net.Mobile.Forms.ZXingScannerView.ScannedText = "SN-0042";
            MainPage page = await NewRecord();
            TapIcon(page, "imageNextPage");
            Ui.Tap(Ui.Descendants(Container(page, "Matricola")).OfType<CustomImage>().First());

            Assert.True(await Wait.For(() => Field<Entry>(page, "Matricola").Text == "SN-0042"));
            Assert.Equal("SN-0042", Value("Matricola"));
            ZXing.Net.Mobile.Forms.ZXingScannerView.ScannedText = null;
        }

        [Fact]
        public async Task ClonedSectionRowsAreAddedOpenedAndRemoved()
        {
            MainPage page = await NewRecord();
            // The first ImageFaded on page one opens the popup that adds a row to the Attività
            // section.
            Ui.Tap(Ui.Descendants(page).OfType<ImageFaded>().First());
            AddCloneSectionPopup popup = await Wait.ForPopup<AddCloneSectionPopup>();
            Ui.Named<Button>(popup, "buttonSave").SendClicked();
            // The popup applies the section's own required rule before it closes.
            Assert.True(await Wait.ForToast("Il campo Attività è obbligatorio"));
            Field<Entry>(popup, "Attivita").Text = "Sostituzione guarnizione";
            Ui.Named<Button>(popup, "buttonSave").SendClicked();
            Assert.True(await Wait.For(() => PopupNavigation.Instance.PopupStack.Count == 0));
            // CountSection1N returns the row count as a string.
            Assert.Equal("1", ObjectCreater.Instance.CountSection1N("Attività", Session.Pages.Objects));

            ListView rows = Ui.Descendants(page).OfType<ListView>().First(x => x.ItemsSource is List<CloneSection>);
            Assert.Equal("Sostituzione guarnizione", ((List<CloneSection>)rows.ItemsSource).Single().Description);
            Ui.Tap(Row(rows, 0));
            popup = await Wait.ForPopup<AddCloneSectionPopup>();
            Assert.Equal("Sostituzione guarnizione", Field<Entry>(popup, "Attivita").Text);
            // PopAllAsync closes the reopened popup without saving it, so the row stays as it was.
            await PopupNavigation.Instance.PopAllAsync();

            // The row's last image removes the row, bringing the count back to "0".
            Ui.Tap(Ui.Descendants(Row(rows, 0)).OfType<Image>().Last());
            Assert.Equal("0", ObjectCreater.Instance.CountSection1N("Attività", Session.Pages.Objects));
        }

        [Fact]
        public async Task ThePinKeepsPositionsAndOpensThemOnTheMap()
        {
            Geolocation.CurrentLocation = new Location(45.4642, 9.19);
            // An empty placemark list means no address is found for the positions.
            Geocoding.Placemarks.Clear();
            MainPage page = await NewRecord();

            TapIcon(page, "imagePin");
            // With no saved positions, the first pin saves at once without asking.
            Assert.True(await Wait.ForToast("Posizione salvata correttamente"));
            // The second one is south and west of Greenwich.
            Geolocation.CurrentLocation = new Location(-34.6037, -58.3816);
            TapIcon(page, "imagePin");
            await Answer("È presente una o più posizioni, vuoi aggiungerne una nuova o caricare quelle salvate?", true);
            // With saved positions the pin asks first, and yes adds the new one. The record's list
            // and Session.ListPosition are the same instance, so either one shows the two entries.
            Assert.True(await Wait.For(() => MainPage.currentObject.Object.Position.Count == 2));
            Assert.Same(Session.ListPosition, MainPage.currentObject.Object.Position);

            TapIcon(page, "imagePin");
            // No opens the list of saved positions instead, each of which opens on the map when
            // tapped.
            await Answer("È presente una o più posizioni, vuoi aggiungerne una nuova o caricare quelle salvate?", false);
            LoadPositionPopup positions = await Wait.ForPopup<LoadPositionPopup>();
            ListView list = Ui.Named<ListView>(positions, "listView");
            Assert.True(await Wait.For(() => list.ItemsSource?.Cast<object>().Count() == 2));
            Ui.Tap(Row(list, 0));
            Assert.True(await Wait.For(() => Map.Opened.Any(x => x.Latitude == 45.4642)));
            Ui.Tap(Row(list, 1));
            Assert.True(await Wait.For(() => Map.Opened.Any(x => x.Latitude == -34.6037 && x.Longitude == -58.3816)));
        }

        [Fact]
        public async Task ASavedRecordAsksTheConsentsAndComesBackFromTheServerWithItsValues()
        {
            MainPage page = await NewRecord();
            // The count is taken now so the end can show that the later edit updated this record
            // rather than adding another.
            int count = BackEnd.Store.Records.Count;
            Field<Entry>(page, "Descrizione").Text = "Pompa nuova";
            Ui.Tap(Field<Picker>(page, "Tipo"));
            await Pick("gua", "listViewFixed");
            Field<Slider>(page, "Priorita").Value = 4;
            TapIcon(page, "imageSave");
            ConfirmPopup save = await Wait.ForPopup<ConfirmPopup>();
            // Confirm stays disabled until the first consent switch is on, and the consent is then
            // stored on the record as GDPR1.
            Assert.False(Ui.Named<Button>(save, "buttonConfirm").IsEnabled);
            Ui.Named<Switch>(save, "switchGDPR1").IsToggled = true;
            Assert.True(Ui.Named<Button>(save, "buttonConfirm").IsEnabled);
            Ui.Named<Button>(save, "buttonConfirm").SendClicked();

            // Online, it goes to the server at once, not by way of the phone.
            Assert.True(await Wait.ForToast("Salvataggio effettuato"));
            Assert.DoesNotContain("Il record è stato salvato in locale.", PhoneHost.Toasts);
            RecordData record = BackEnd.Store.Records.Single(x => x.Description == "Pompa nuova");
            Assert.True(record.GDPR1);
            Assert.Equal("Aperto", record.StateDescription);
            // AppContent holds a SavedObject whose JsonApp includes the picked Tipo value.
            Assert.Contains("Guasto", JsonConvert.DeserializeObject<SavedObject>(record.AppContent).JsonApp);

            ListObjectSaved records = await Wait.ForPage<ListObjectSaved>();
            RecordCardView card = null;
            // The assignment inside the lambda keeps the card found once the reloaded list shows
            // it.
            Assert.True(await Wait.For(() => (card = Ui.Named<StackLayout>(records, "stackRecord").Children.OfType<RecordCardView>().FirstOrDefault(x => x.Record.Object.Description == "Pompa nuova")) != null));
            Ui.Tap(card);
            page = await Wait.ForPage<MainPage>();
            // The slider's 4 came back from the server as the string "4".
            Assert.Equal("4", Value("Priorita"));
            TapIcon(page, "imageEdit");
            Field<Entry>(page, "Descrizione").Text = "Pompa sostituita";
            TapIcon(page, "imageSave");
            Ui.Named<Button>(await Wait.ForPopup<ConfirmPopup>(), "buttonConfirm").SendClicked();
            // record is the store's own object, so the re-save shows as a change on it in place.
            Assert.True(await Wait.For(() => record.Description == "Pompa sostituita"));
            Assert.Equal(count + 1, BackEnd.Store.Records.Count);
        }

        [Fact]
        public async Task AButtonAsksAndSendsItsMethodAndAShortcutRunsThePagesAction()
        {
            MainPage page = await NewRecord();
            TapIcon(page, "imageNextPage");
            // Calcola is on page two. After the confirm, a toast says custom methods cannot run.
            Field<Button>(page, "Calcola").SendClicked();
            await Answer("Calcolare il preventivo?", true);
            Assert.True(await Wait.ForToast("L'esecuzione dei metodi personalizzati non è disponibile"));

            // A shortcut is the StackLayout with the field's name that has a gesture recognizer,
            // not the field's container. The Foto shortcut opens the photo popup.
            Ui.Tap(Ui.Descendants(page).OfType<StackLayout>().First(x => x.StyleId == "Foto" && x.GestureRecognizers.Count > 0));
            Assert.NotNull(await Wait.ForPopup<SliderPhotoView>());
            await PopupNavigation.Instance.PopAllAsync();
            // The Salva shortcut runs the same save checks as the save icon, so the empty
            // Descrizione stops it.
            Ui.Tap(Ui.Descendants(page).OfType<StackLayout>().First(x => x.StyleId == "Salva" && x.GestureRecognizers.Count > 0));
            Assert.True(await Wait.ForToast("La descrizione è obbligatoria"));
        }
    }
}
