/*
 * These tests log in, open the user popup from the app list, and change the profile, password,
 * transmission mode or default calendar, or log out. Each change is checked against the back-end
 * store, Session and secure storage. OpenUser logs in, opens the popup, and checks the account and
 * company labels and that the developer label is hidden.
 */
using CalbeVo;
using EltaNia.Pages;
using EltaNia.Popup;
using EltaNia.Services;
using Host;
using Plugin.Calendars;
using Rg.Plugins.Popup.Services;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace EltaNia.Tests
{
    public class UserTests : AppTest
    {
        /// <summary>
        /// The property has an expression body, so every read looks the user up in the store again
        /// and sees what the popup saved.
        /// </summary>
        private User Mario => BackEnd.Store.UserByName("mario.rossi@example.com");

        private async Task<UserPopup> OpenUser()
        {
            StartApp();
            await LogIn("mario.rossi@example.com", "Password1!");
            ListAppPage apps = await Wait.ForPage<ListAppPage>();
            await Cards(apps, 2);
            Ui.Tap(Ui.Named<Image>(apps, "imageUser"));
            UserPopup popup = await Wait.ForPopup<UserPopup>();
            // The popup's controls are private fields, so they are read through Ui.Field.
            Assert.Equal("mario.rossi@example.com", Ui.Field<Label>(popup, "labelUsername").Text);
            Assert.Equal("Rossi Impianti Srl", Ui.Field<Label>(popup, "labelCompany").Text);
            Assert.False(Ui.Field<Label>(popup, "labelDev").IsVisible);
            return popup;
        }

        [Fact]
        public async Task TheProfileIsLoadedAgainAfterAFailureAndSaved()
        {
            UserPopup popup = await OpenUser();
            string token = Session.AccessJWT;
            // Without its session in the store, the profile load fails and the error panel shows.
            BackEnd.Store.Sessions.Remove(token);
            Ui.Tap(Ui.Field<StackLayout>(popup, "stackIconInfo"));
            Assert.True(await Wait.For(() => Ui.Field<StackLayout>(popup, "stackInfoError").IsVisible));

            // Restoring the token under the user's Id lets the retry button load the profile into
            // the form.
            BackEnd.Store.Sessions[token] = Mario.Id;
            await PopupNavigation.Instance.PopAsync();
            Ui.Field<Button>(popup, "buttonInfoError").SendClicked();
            Assert.True(await Wait.For(() => Ui.Field<StackLayout>(popup, "stackInfoContent").IsVisible));
            Assert.Equal("Mario", Ui.Field<Entry>(popup, "entryName").Text);

            Ui.Field<Entry>(popup, "entryName").Text = "";
            Ui.Field<Button>(popup, "buttonSaveInfo").SendClicked();
            // An empty name is refused before anything is saved.
            Assert.True(await Wait.ForToast("Nome e cognome sono obbligatori"));
            Ui.Field<Entry>(popup, "entryName").Text = "Mariano";
            Ui.Field<Entry>(popup, "entryPhone").Text = "+39 333 0000000";
            // The private frame sets visibility to Private and the switch turns on the newsletter
            // consent. Both must reach the store and Session.User.
            Ui.Tap(Ui.Field<Frame>(popup, "framePrivate"));
            Ui.Field<Switch>(popup, "switchGDPR2").IsToggled = true;
            Ui.Field<Button>(popup, "buttonSaveInfo").SendClicked();
            Assert.True(await Wait.For(() => Mario.Name == "Mariano" && Mario.Visibility == UserVisibility.Private && Mario.NewsletterPrivacy));
            Assert.True(await Wait.For(() => Session.User.Name == "Mariano" && Session.User.Visibility == UserVisibility.Private));
        }

        [Fact]
        public async Task ThePasswordIsChangedAndTheNewOneLogsIn()
        {
            UserPopup popup = await OpenUser();
            Ui.Tap(Ui.Field<StackLayout>(popup, "stackIconChangePassword"));
            Button change = Ui.Field<Button>(popup, "buttonChangePassword");

            change.SendClicked();
            Assert.True(await Wait.ForToast("Compilare tutti i campi"));
            Ui.Field<Entry>(popup, "OldPass").Text = "Sbagliata1";
            Ui.Field<Entry>(popup, "NewPass").Text = "NuovaPassword9";
            Ui.Field<Entry>(popup, "ConfirmNewPass").Text = "NuovaPassword8";
            change.SendClicked();
            // A mismatched confirmation is reported before the old password is checked.
            Assert.True(await Wait.ForToast("Le password non coincidono"));
            Ui.Field<Entry>(popup, "ConfirmNewPass").Text = "NuovaPassword9";
            change.SendClicked();
            // A matching new password with the wrong old one is refused next.
            Assert.True(await Wait.ForToast("La vecchia password non è corretta"));
            Ui.Field<Entry>(popup, "OldPass").Text = "Password1!";
            change.SendClicked();
            // With the right old password, the change panel hides.
            Assert.True(await Wait.For(() => !Ui.Field<StackLayout>(popup, "stackChangePassword").IsVisible));

            // The stored password is the old one, so the next start asks to log in.
            StartApp();
            await LogIn("mario.rossi@example.com", "NuovaPassword9");
            Assert.NotNull(await Wait.ForPage<ListAppPage>());
        }

        [Fact]
        public async Task TheTransmissionModeIsChanged()
        {
            UserPopup popup = await OpenUser();
            Ui.Tap(Ui.Field<StackLayout>(popup, "stackIconTransmission"));
            Picker mode = Ui.Field<Picker>(popup, "pickerTransmission");
            // The picker offers three modes, in this order.
            Assert.Equal(new[] { "Sempre", "Solo con Wi-Fi", "Manuale" }, mode.ItemsSource.Cast<EltaNia.Model.PickerBinding>().Select(x => x.Value));

            // Index 2 picks the third mode. Its explanation label updates on selection, before
            // saving.
            mode.SelectedIndex = 2;
            Assert.Equal("I dati vengono inviati solo quando lo decidi tu, tramite l'apposita icona", Ui.Field<Label>(popup, "labelInfoTransmission").Text);
            Ui.Field<Button>(popup, "buttonChangeTransmission").SendClicked();
            // After saving, the type is 2 both in Session.User and in the store.
            Assert.True(await Wait.For(() => Session.User.DataTransmissionType == 2));
            Assert.Equal(2, Mario.DataTransmissionType);
        }

        [Fact]
        public async Task TheDefaultCalendarIsStoredAndCleared()
        {
            CrossCalendars.Calendars.Clear();
            // Two editable calendars, so the picker is expected to hold two items.
            CrossCalendars.Calendars.Add(new Plugin.Calendars.Abstractions.Calendar { Name = "Lavoro", ExternalID = "cal-1", CanEditEvents = true });
            CrossCalendars.Calendars.Add(new Plugin.Calendars.Abstractions.Calendar { Name = "Casa", ExternalID = "cal-2", CanEditEvents = true });
            UserPopup popup = await OpenUser();
            Ui.Tap(Ui.Field<StackLayout>(popup, "stackIconCalendar"));
            Picker calendar = Ui.Field<Picker>(popup, "pickerCalendar");
            Assert.True(await Wait.For(() => calendar.ItemsSource?.Count == 2));

            // Index 1 picks the second calendar, whose ExternalID is then found in the stored
            // CALENDAR value.
            calendar.SelectedIndex = 1;
            Ui.Field<Button>(popup, "buttonSaveCalendar").SendClicked();
            // ?? turns a missing value into an empty string, so Contains does not throw while the
            // wait retries.
            Assert.True(await Wait.For(() => (SecureStorage.GetAsync("CALENDAR").Result ?? "").Contains("cal-2")));

            await PopupNavigation.Instance.PopAllAsync();
            // With every popup closed, the app list is showing. Reopening the user popup
            // preselects the stored calendar by name.
            ListAppPage apps = (ListAppPage)PhoneHost.ShowingPage;
            Ui.Tap(Ui.Named<Image>(apps, "imageUser"));
            popup = await Wait.ForPopup<UserPopup>();
            Assert.True(await Wait.For(() => (Ui.Field<Picker>(popup, "pickerCalendar").SelectedItem as EltaNia.Model.PickerBinding)?.Value == "Casa"));
            Ui.Tap(Ui.Field<Image>(popup, "imageCancelCalendar"));
            // The cancel image clears CALENDAR to an empty string.
            Assert.True(await Wait.For(() => SecureStorage.GetAsync("CALENDAR").Result == string.Empty));
        }

        [Fact]
        public async Task LoggingOutForgetsTheCredentials()
        {
            UserPopup popup = await OpenUser();
            Ui.Tap(Ui.Field<Image>(popup, "imageLogout"));
            ConfirmPopup confirm = await Wait.ForPopup<ConfirmPopup>();
            Assert.Equal("Sei sicuro di voler effettuare il logout?", Ui.Named<Label>(confirm, "labelText").Text);
            Ui.Named<Button>(confirm, "buttonConfirm").SendClicked();

            Assert.NotNull(await Wait.ForPage<LoginPage>());
            // Logout writes a log line ending in the account and LOGOUT, empties the store's
            // sessions and blanks the stored password.
            Assert.Contains(BackEnd.Store.UserLogs, x => x.EndsWith("mario.rossi@example.com LOGOUT"));
            Assert.Empty(BackEnd.Store.Sessions);
            Assert.Equal(string.Empty, await SecureStorage.GetAsync("PASSWORD"));

            StartApp();
            // A new start then stops at the login page.
            Assert.NotNull(await Wait.ForPage<LoginPage>());
        }
    }
}
