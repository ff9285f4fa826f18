/*
 * End-to-end tests of the app list page, run against the in-memory back end whose Store each test
 * can edit before or during the run. Each test starts the app, logs in, waits for ListAppPage and
 * drives its controls and popups by their XAML names. It then checks what is shown, which toasts
 * appear and what the back end recorded, such as new user-app associations or sent mails.
 */
using CalbeVo;
using EltaNia.Pages;
using EltaNia.Popup;
using EltaNia.Services;
using EltaNia.UIControls;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace EltaNia.Tests
{
    public class AppListTests : AppTest
    {
        /// <summary>
        /// A card's title as shown, so the order of cards can be compared with a list of app names.
        /// </summary>
        private static string CardName(AppCardView card) => Ui.Named<Label>(card, "labelName").Text;

        [Fact]
        public async Task AUsersAppsShowAsCardsAndTheOpenedOneIsOpenedAgainAtTheNextStart()
        {
            // With its logo URL cleared, Sopralluoghi still has to show as the second card.
            BackEnd.Store.Apps.Single(x => x.App.Name == "Sopralluoghi").App.UrlLogo = null;
            StartApp();
            await LogIn("mario.rossi@example.com", "Password1!");
            ListAppPage page = await Wait.ForPage<ListAppPage>();
            List<AppCardView> cards = await Cards(page, 2);
            Assert.Equal(new[] { "Manutenzioni", "Sopralluoghi" }, cards.Select(CardName));
            Assert.False(Ui.Named<StackLayout>(page, "stackNoResult").IsVisible);

            // The user image opens the user popup; closing every popup afterwards lets the next
            // tap reach the page.
            Ui.Tap(Ui.Named<Image>(page, "imageUser"));
            Assert.NotNull(await Wait.ForPopup<UserPopup>());
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();

            Ui.Tap(cards[1]);
            Assert.NotNull(await Wait.ForPage<ListObjectSaved>());
            Assert.Equal("SOPRAL01", Session.AppWithValues.App.Code);
            // The opened app's code is kept in SecureStorage, which the stub writes to a file in
            // the app data folder, so it survives the restart below.
            Assert.Equal("SOPRAL01", await Xamarin.Essentials.SecureStorage.GetAsync("CODE"));

            // Clearing the session's app and starting again, with no new login, must reopen
            // SOPRAL01 from the stored code.
            Session.AppWithValues = null;
            StartApp();
            Assert.NotNull(await Wait.ForPage<ListObjectSaved>());
            Assert.Equal("SOPRAL01", Session.AppWithValues.App.Code);
        }

        [Fact]
        public async Task TheOnlyAppOpensByItself()
        {
            // A set RecoveryPassword would force a password change at login; clearing it lets the
            // login reach the app list.
            BackEnd.Store.UserByName("anna.verdi@example.com").RecoveryPassword = false;
            StartApp();
            await LogIn("anna.verdi@example.com", "Temporanea1");
            ListAppPage page = await Wait.ForPage<ListAppPage>();
            // Anna has no approved app yet, so the empty-list panel shows and the button reads
            // "Cerca".
            Assert.True(await Wait.For(() => Ui.Named<StackLayout>(page, "stackNoResult").IsVisible));
            Button refresh = Ui.Named<Button>(page, "buttonRefresh");
            Assert.Equal("Cerca", refresh.Text);

            // App 1 (MANUT01) becomes Anna's only approved app, so a refresh opens it at once
            // instead of listing it.
            BackEnd.Store.AppUsers.Add(new AppUsers { AppId = 1, UserId = 2, IsValid = true });
            refresh.SendClicked();
            Assert.NotNull(await Wait.ForPage<ListObjectSaved>());
            Assert.Equal("MANUT01", Session.AppWithValues.App.Code);
        }

        [Fact]
        public async Task ADeveloperSeesTheAppsOfTheDevelopersList()
        {
            StartApp();
            await LogIn("luigi.bianchi@example.com", "Sviluppo1!");
            ListAppPage page = await Wait.ForPage<ListAppPage>();

            // The developer also sees Ispezioni, a third app, and gets no add button.
            Assert.Equal(new[] { "Manutenzioni", "Sopralluoghi", "Ispezioni" }, (await Cards(page, 3)).Select(CardName));
            Assert.False(Ui.Named<Image>(page, "imageAdd").IsVisible);
        }

        [Fact]
        public async Task AnAppIsAskedForByItsCode()
        {
            StartApp();
            await LogIn("mario.rossi@example.com", "Password1!");
            ListAppPage page = await Wait.ForPage<ListAppPage>();
            await Cards(page, 2);
            Ui.Tap(Ui.Named<Image>(page, "imageAdd"));
            AddAppPopup popup = await Wait.ForPopup<AddAppPopup>();
            Entry code = Ui.Named<Entry>(popup, "entryCode");
            Button save = Ui.Named<Button>(popup, "buttonSave");

            save.SendClicked();
            Assert.True(await Wait.ForToast("Inserire un codice"));
            // The checks run in order: empty code, unknown code, then "manut01", an app already
            // associated in lower case.
            code.Text = "nessuno";
            save.SendClicked();
            Assert.True(await Wait.ForToast("Codice app non valido"));
            code.Text = "manut01";
            save.SendClicked();
            Assert.True(await Wait.ForToast("App già associata"));
            code.Text = "ispez01";
            // The entry turns the typed code to upper case.
            Assert.Equal("ISPEZ01", code.Text);
            save.SendClicked();
            Assert.True(await Wait.ForToast("Quando l'admin approverà la tua richiesta, l'app comparirà nell'elenco"));
            // The request is stored as an association that is not yet valid, awaiting the admin.
            Assert.Contains(BackEnd.Store.AppUsers, x => x.AppId == 3 && x.UserId == 1 && !x.IsValid);

            // The pending association is not approved, so a refresh still lists two cards.
            page.RefreshCommand.Execute(null);
            Assert.Equal(2, (await Cards(page, 2)).Count);
        }

        [Fact]
        public async Task ARequestForACustomAppIsMailedToSupport()
        {
            StartApp();
            await LogIn("mario.rossi@example.com", "Password1!");
            ListAppPage page = await Wait.ForPage<ListAppPage>();
            Ui.Tap(Ui.Named<Label>(page, "labelRequestNewApp"));
            RequestNewAppPopup popup = await Wait.ForPopup<RequestNewAppPopup>();
            Button save = Ui.Named<Button>(popup, "buttonSave");

            // With only the subject filled in, the popup refuses to send.
            Ui.Named<Entry>(popup, "entryObject").Text = "Nuova app";
            save.SendClicked();
            Assert.True(await Wait.ForToast("Compilare tutti i campi contrassegnati con (*)"));
            Ui.Named<Editor>(popup, "editorMessage").Text = "Vorrei un'app per i collaudi";
            save.SendClicked();
            Assert.True(await Wait.ForToast("Richiesta inviata con successo"));
            // Exactly one mail went to support, with the message and the sender's email in it.
            Assert.Contains("Vorrei un'app per i collaudi", BackEnd.Store.Mails.Single());
            Assert.Contains("mario.rossi@example.com", BackEnd.Store.Mails.Single());
        }
    }
}
