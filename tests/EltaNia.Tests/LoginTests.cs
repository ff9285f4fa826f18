/*
 * Checks login end to end, driving the app and reading a back end whose Store the tests can
 * inspect and change. The tests cover a successful login that reaches the app list and is
 * remembered at the next start, and failed logins that show a toast and stay on the page. They
 * also cover the expired-password popup, password recovery by mail, an expired session that is
 * either re-authenticated or abandoned, and the info popup's colour picker. Each test starts with
 * StartApp and the LogIn helper from the AppTest base, waits on pages, popups and toasts through
 * Wait, and reaches named controls through Ui. Assertions read both the app side (Session,
 * SecureStorage, the popup stack) and the Store's users, sessions and mails, so the tests depend
 * on the accounts the Store already holds.
 */
using EltaNia.Pages;
using EltaNia.Popup;
using EltaNia.Services;
using Host;
using Rg.Plugins.Popup.Services;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace EltaNia.Tests
{
    public class LoginTests : AppTest
    {
        [Fact]
        public async Task LoggingInShowsTheAppsAndTheNextStartLogsInAlone()
        {
            StartApp();
            await LogIn("mario.rossi@example.com", "Password1!");

            Assert.NotNull(await Wait.ForPage<ListAppPage>());
            Assert.Equal("Mario", Session.User.Name);
            // The session's access token must resolve, on the server, to the user with Id 1, the
            // account just logged in.
            Assert.Equal(1, BackEnd.Store.UserOfToken(Session.AccessJWT).Id);
            // The username is kept in SecureStorage under USERNAME; the second start below must
            // then open on AutoLoginPage instead of the login page.
            Assert.Equal("mario.rossi@example.com", await Xamarin.Essentials.SecureStorage.GetAsync("USERNAME"));

            // Starting again without logging out: the first page shown is AutoLoginPage, which
            // reaches the app list by itself with no LogIn call.
            StartApp();
            Assert.IsType<AutoLoginPage>(PhoneHost.ShowingPage);
            Assert.NotNull(await Wait.ForPage<ListAppPage>());
        }

        [Fact]
        public async Task ALoginThatFailsSaysWhyAndStaysOnTheLoginPage()
        {
            StartApp();
            // An empty password is rejected with the fill-all-fields toast; the second attempt
            // uses a wrong but non-empty password and gets the wrong-credentials toast instead.
            await LogIn("mario.rossi@example.com", "");
            Assert.True(await Wait.ForToast("Compilare tutti i campi!"));

            await LogIn("mario.rossi@example.com", "Sbagliata1");
            Assert.True(await Wait.ForToast("Username o password non corretti"));
            // Neither failure navigates away from the login page.
            Assert.IsType<LoginPage>(PhoneHost.ShowingPage);
        }

        [Fact]
        public async Task AnExpiredPasswordIsChangedAndThenLogsIn()
        {
            StartApp();
            // This account's password is expired, so logging in opens ExpiredPasswordPopup instead
            // of the app list.
            await LogIn("anna.verdi@example.com", "Temporanea1");
            ExpiredPasswordPopup popup = await Wait.ForPopup<ExpiredPasswordPopup>();
            Assert.NotNull(popup);

            // The same Save button is clicked three times: first with only the old password
            // filled, then with mismatched new passwords, then with matching ones. Each click gets
            // a different toast, which shows which check stopped or passed it. The entries keep
            // their text between clicks, so each step sets only the field it changes.
            Button save = Ui.Named<Button>(popup, "buttonSave");
            Ui.Named<Entry>(popup, "OldPass").Text = "Temporanea1";
            save.SendClicked();
            Assert.True(await Wait.ForToast("Compilare tutti i campi"));
            Ui.Named<Entry>(popup, "NewPass").Text = "NuovaPassword2";
            Ui.Named<Entry>(popup, "ConfirmNewPass").Text = "NuovaPassword3";
            save.SendClicked();
            Assert.True(await Wait.ForToast("Le password non coincidono"));
            Ui.Named<Entry>(popup, "ConfirmNewPass").Text = "NuovaPassword2";
            save.SendClicked();
            Assert.True(await Wait.ForToast("Password modificata con successo"));
            // Success closes the popup, and the login below with the new password shows the change
            // reached the server.
            Assert.True(await Wait.For(() => PopupNavigation.Instance.PopupStack.Count == 0));

            await LogIn("anna.verdi@example.com", "NuovaPassword2");
            Assert.NotNull(await Wait.ForPage<ListAppPage>());
        }

        [Fact]
        public async Task ARecoveredPasswordMustBeChangedAtTheNextLogin()
        {
            StartApp();
            LoginPage login = await Wait.ForPage<LoginPage>();
            Ui.Tap(Ui.Named<Label>(login, "labelRecoveryPassword"));
            RecoveryPasswordPopup popup = await Wait.ForPopup<RecoveryPasswordPopup>();

            // An unknown address gives the not-found toast. The second try uses a known address
            // with a trailing space and still succeeds.
            Ui.Named<Entry>(popup, "entryEmail").Text = "nessuno@example.com";
            Ui.Named<Button>(popup, "buttonRecovery").SendClicked();
            Assert.True(await Wait.ForToast("Email non trovata"));
            Ui.Named<Entry>(popup, "entryEmail").Text = "mario.rossi@example.com ";
            Ui.Named<Button>(popup, "buttonRecovery").SendClicked();
            Assert.True(await Wait.ForToast("Richiesta inviata"));
            Assert.True(Ui.Named<StackLayout>(popup, "stackSuccess").IsVisible);

            // Store.Mails must hold exactly one mail, or Single throws. The temporary password is
            // the first run of non-space characters after the fixed phrase: a mail ending
            // "password temporanea è: Abc123" gives Abc123.
            string temporary = Regex.Match(BackEnd.Store.Mails.Single(), "password temporanea è: (\\S+)").Groups[1].Value;
            Ui.Tap(Ui.Named<Image>(popup, "imageClose"));
            await LogIn("mario.rossi@example.com", temporary);
            // A temporary password counts as expired, so the change-password popup appears at
            // login.
            Assert.NotNull(await Wait.ForPopup<ExpiredPasswordPopup>());
        }

        [Fact]
        public async Task AnExpiredSessionAsksForThePasswordOrGoesBackToTheLogin()
        {
            StartApp();
            await LogIn("mario.rossi@example.com", "Password1!");
            ListAppPage apps = await Wait.ForPage<ListAppPage>();
            await Cards(apps, 2);

            // Clearing the Store's sessions makes the current access token unknown to the server,
            // so refreshing the list opens ExpiredTokenPopup.
            BackEnd.Store.Sessions.Clear();
            apps.RefreshCommand.Execute(null);
            ExpiredTokenPopup popup = await Wait.ForPopup<ExpiredTokenPopup>();
            Ui.Named<Entry>(popup, "entryPassword").Text = "Password1!";
            // Re-entering the password closes the popup and leaves Session with a token that the
            // server knows again.
            Ui.Named<Button>(popup, "buttonConfirm").SendClicked();
            Assert.True(await Wait.For(() => PopupNavigation.Instance.PopupStack.Count == 0));
            Assert.NotNull(BackEnd.Store.UserOfToken(Session.AccessJWT));

            // Second round: the popup's delete button abandons the session instead, returning to
            // LoginPage with no popup left open.
            BackEnd.Store.Sessions.Clear();
            apps.RefreshCommand.Execute(null);
            popup = await Wait.ForPopup<ExpiredTokenPopup>();
            Ui.Named<Button>(popup, "buttonDelete").SendClicked();
            Assert.NotNull(await Wait.ForPage<LoginPage>());
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }

        [Fact]
        public async Task TheInfoPopupsColourPickerKeepsHexAndRgbTogether()
        {
            StartApp();
            LoginPage login = await Wait.ForPage<LoginPage>();
            Ui.Tap(Ui.Named<Image>(login, "imageInfo"));
            InfoPopup info = await Wait.ForPopup<InfoPopup>();
            // The picker opens as a second popup on top of InfoPopup.
            Ui.Tap(Ui.Named<BoxView>(info, "boxBackgroundColor"));
            ColorPickerPopup picker = await Wait.ForPopup<ColorPickerPopup>();

            // Hex ff8000 splits into red 0xff = 255, green 0x80 = 128 and blue 0; the red entry
            // shows text while the green slider holds a number. Moving green to 64 (0x40) rewrites
            // the hex in upper case with a leading #, giving #FF4000.
            Ui.Named<Entry>(picker, "entryHex").Text = "ff8000";
            Assert.Equal("255", Ui.Named<Entry>(picker, "entryRed").Text);
            Assert.Equal(128, Ui.Named<Slider>(picker, "sliderGreen").Value);
            Ui.Named<Slider>(picker, "sliderGreen").Value = 64;
            Assert.Equal("#FF4000", Ui.Named<Entry>(picker, "entryHex").Text);
            // A blue of 300 is outside 0–255, so the entry is clamped to 255 and the hex becomes
            // #FF40FF.
            Ui.Named<Entry>(picker, "entryBlue").Text = "300";
            Assert.Equal("255", Ui.Named<Entry>(picker, "entryBlue").Text);
            Assert.Equal("#FF40FF", Ui.Named<Entry>(picker, "entryHex").Text);

            bool refreshed = false;
            // The subscription records the REFRESH_COLOR message sent when a colour is chosen. The
            // wait also needs InfoPopup back on top of the stack, so only the picker closed.
            // Unsubscribing afterwards keeps the handler from outliving the test.
            MessagingCenter.Subscribe<object>(this, "REFRESH_COLOR", sender => refreshed = true);
            Ui.Named<Button>(picker, "buttonSelectColor").SendClicked();
            Assert.True(await Wait.For(() => refreshed && PopupNavigation.Instance.PopupStack.Last() is InfoPopup));
            MessagingCenter.Unsubscribe<object>(this, "REFRESH_COLOR");
        }
    }
}
