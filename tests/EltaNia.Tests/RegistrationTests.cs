/*
 * These tests drive the registration page, reached from the login page's registration label. They
 * walk a full signup up to the temporary password mailed by the back end, check the form and a
 * duplicate email, and check that the register button waits for the privacy parameter.
 * OpenRegistration starts the app and opens the page. Fill sets the five text fields, with only
 * the email and the VAT varying between calls.
 */
using EltaNia.Pages;
using EltaNia.Popup;
using Host;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace EltaNia.Tests
{
    public class RegistrationTests : AppTest
    {
        private async Task<RegistrationPage> OpenRegistration()
        {
            StartApp();
            LoginPage login = await Wait.ForPage<LoginPage>();
            Ui.Tap(Ui.Named<Label>(login, "labelRegistration"));
            return await Wait.ForPage<RegistrationPage>();
        }

        private static void Fill(RegistrationPage page, string email, string vat)
        {
            Ui.Named<Entry>(page, "entryName").Text = "Luca";
            Ui.Named<Entry>(page, "entryLastName").Text = "Neri";
            Ui.Named<Entry>(page, "entryEmail").Text = email;
            Ui.Named<Entry>(page, "entryCompanyName").Text = "Neri Srl";
            Ui.Named<Entry>(page, "entryCompanyVat").Text = vat;
        }

        [Fact]
        public async Task ANewAccountLogsInAfterChangingItsTemporaryPassword()
        {
            RegistrationPage page = await OpenRegistration();
            // The privacy label's text carries bold HTML markup.
            Assert.Equal("Ho letto e accetto l'<b>informativa privacy</b>", Ui.Named<Label>(page, "labelGDPR1").Text);
            Assert.Equal("Desidero ricevere la newsletter mensile", Ui.Named<Label>(page, "labelGDPR2").Text);
            Fill(page, "luca.neri@example.com", "01234567890");
            Ui.Named<Button>(page, "buttonRegister").SendClicked();
            ConfirmPopup confirm = await Wait.ForPopup<ConfirmPopup>();
            // The account is created only after the confirm popup is accepted. The store then has
            // the user under CompanyId 1.
            Ui.Named<Button>(confirm, "buttonConfirm").SendClicked();

            Assert.True(await Wait.ForToast("Registrazione avvenuta con successo"));
            Assert.NotNull(await Wait.ForPage<LoginPage>());
            Assert.Equal(1, BackEnd.Store.UserByName("luca.neri@example.com").CompanyId);
            // The temporary password is the first run of non-space characters after the phrase in
            // the single stored mail.
            string temporary = Regex.Match(BackEnd.Store.Mails.Single(), "password temporanea è: (\\S+)").Groups[1].Value;
            await LogIn("luca.neri@example.com", temporary);
            // Logging in with the temporary password raises the expired-password popup. The popup
            // takes the old password and the new one twice.
            ExpiredPasswordPopup expired = await Wait.ForPopup<ExpiredPasswordPopup>();
            Ui.Named<Entry>(expired, "OldPass").Text = temporary;
            Ui.Named<Entry>(expired, "NewPass").Text = "LucaNeri2024";
            Ui.Named<Entry>(expired, "ConfirmNewPass").Text = "LucaNeri2024";
            Ui.Named<Button>(expired, "buttonSave").SendClicked();
            Assert.True(await Wait.ForToast("Password modificata con successo"));
            // The new password reaching the app list shows the change was stored.
            await LogIn("luca.neri@example.com", "LucaNeri2024");
            Assert.NotNull(await Wait.ForPage<ListAppPage>());
        }

        [Fact]
        public async Task TheFormIsCheckedAndAnEmailIsRegisteredOnce()
        {
            RegistrationPage page = await OpenRegistration();
            Button register = Ui.Named<Button>(page, "buttonRegister");
            // An empty VAT gets the all-fields toast.
            Fill(page, "luca.neri@example.com", "");
            register.SendClicked();
            Assert.True(await Wait.ForToast("Inserire tutti i campi"));
            // With a VAT, an address with no @ gets the invalid-email toast.
            Fill(page, "luca.neri.example.com", "IT999");
            register.SendClicked();
            Assert.True(await Wait.ForToast("Inserire un'email valida"));

            // An email that is already registered passes the form checks and reaches the confirm
            // popup.
            Fill(page, "mario.rossi@example.com", "IT999");
            register.SendClicked();
            ConfirmPopup confirm = await Wait.ForPopup<ConfirmPopup>();
            Ui.Named<Button>(confirm, "buttonDelete").SendClicked();
            // After declining, the page must be enabled again with no popup open, so the second
            // click can raise a new popup.
            Assert.True(await Wait.For(() => page.IsEnabled && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count == 0));
            register.SendClicked();
            confirm = await Wait.ForPopup<ConfirmPopup>();
            Ui.Named<Button>(confirm, "buttonConfirm").SendClicked();
            // Confirming gets the duplicate-email toast, and the registration page stays showing.
            Assert.True(await Wait.ForToast("Email già registrata"));
            Assert.IsType<RegistrationPage>(PhoneHost.ShowingPage);

            Ui.Tap(Ui.Named<Image>(page, "imageBack"));
            Assert.NotNull(await Wait.ForPage<LoginPage>());
        }

        [Fact]
        public async Task WithoutThePrivacyTextTheRegisterButtonWaitsForIt()
        {
            // Removing LinkGDPR from the store before start leaves the register button hidden.
            ApplicationParameterRemoved();
            RegistrationPage page = await OpenRegistration();
            Button register = Ui.Named<Button>(page, "buttonRegister");
            Assert.False(register.IsVisible);

            BackEnd.Store.Parameters.Add(new CalbeVo.ApplicationParameter { KeyDict = "LinkGDPR", ValueDict = "Informativa" });
            // Once the parameter is added to the store, the button appears within a wait of 15,
            // and the privacy label takes the parameter's value.
            Assert.True(await Wait.For(() => register.IsVisible, 15));
            Assert.Equal("Informativa", Ui.Named<Label>(page, "labelGDPR1").Text);
        }

        private void ApplicationParameterRemoved()
        {
            BackEnd.Store.Parameters.RemoveAll(x => x.KeyDict == "LinkGDPR");
        }
    }
}
