/*
 * Registration form page. The constructor sets the Italian field texts and reads session
 * parameters: one decides whether VAT number and company name are mandatory, and the GDPR ones
 * fill the consent labels. If the "LinkGDPR" parameter is missing, registration is hidden and a
 * 5-second timer refetches parameters until it appears. The _isTimerRunning flag is shared by the
 * timer, the back handlers and the success branch, and clearing it stops the polling. On submit
 * the page disables itself, validates fields and email, builds a RegisterAccountRequest and hands
 * it to a confirmation popup; validation failures and exceptions re-enable the page through
 * EnableComponent.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using EltaNia.Helpers;
using EltaNia.Model;
using EltaNia.Services;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using CalbeVo;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EltaNia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and read only in OnRegisterClicked; when true, a blank
        /// company name or VAT number blocks submission.
        /// </summary>
        private bool _isCompanyDataRequired;
        /// <summary>
        /// Holds the timer's repeat decision: the callback returns it, and OnBackTapped,
        /// OnBackButtonPressed and a successful fetch set it false to end polling.
        /// </summary>
        private bool _isTimerRunning;

        public RegistrationPage()
        {
            InitializeComponent();
            imageBack.Source = ImageSource.FromResource("EltaNia.Images.arrow-left_blk.png");
            labelTitle.Text = "Registrazione";
            entryName.Placeholder = "Nome *";
            entryLastName.Placeholder = "Cognome *";
            entryEmail.Placeholder = "Email *";
            labelPrivate.Text = "Privato";
            labelCompany.Text = "Azienda";
            entryCompanyVat.Placeholder = "Partita IVA";
            entryCompanyName.Placeholder = "Ragione sociale";
            entryCompanyTelephone.Placeholder = "Telefono di recapito";
            entryRegisteredOffice.Placeholder = "Sede legale";
            entryWebSite.Placeholder = "Sito web";
            buttonRegister.Text = "Registrami";
            // Any runs before FirstOrDefault so ValueDict is never read from a null match; the
            // value must parse with bool.TryParse and be true. For example, a stored "1" fails to
            // parse, so the company fields stay optional.
            if (Session.ApplicationParameters.Any(x => x.KeyDict.Equals("VisibleSupportEmail")) && bool.TryParse(Session.ApplicationParameters.Where(x => x.KeyDict.Equals("VisibleSupportEmail")).FirstOrDefault().ValueDict, out bool visible) && visible)
            {
                _isCompanyDataRequired = true;
                entryCompanyVat.Placeholder = "Partita IVA *";
                entryCompanyName.Placeholder = "Ragione sociale *";
            }
            else
            {
                _isCompanyDataRequired = false;
            }
            // The switch is forced on, disabled and hidden, so the user cannot leave company mode.
            // The request therefore has IsPrivate false and carries the company fields.
            switchIsCompany.IsToggled = true;
            switchIsCompany.IsEnabled = false;
            labelPrivate.IsVisible = false;
            switchIsCompany.IsVisible = false;
            labelCompany.IsVisible = false;
            frameCompanyVat.IsVisible = true;
            frameCompanyName.IsVisible = true;
            frameCompanyTelephone.IsVisible = true;
            frameRegisteredOffice.IsVisible = true;
            frameWebSite.IsVisible = true;
            if (Session.ApplicationParameters.Any(x => x.KeyDict.Equals("NewsletterGDPR")))
            {
                // The fallback covers a matching entry whose value is null; the else branch covers
                // a missing key.
                labelGDPR2.Text = Session.ApplicationParameters.Where(x => x.KeyDict.Equals("NewsletterGDPR")).FirstOrDefault()?.ValueDict ?? "Desidero ricevere la newsletter mensile Contoso";
            }
            else
            {
                labelGDPR2.Text = "Desidero ricevere la newsletter mensile Contoso";
            }
            labelErrorPrivacy.Text = "Al momento non è possibile proseguire con la registrazione. Verifica la tua connessione ad internet";
            if (Session.ApplicationParameters.Any(x => x.KeyDict.Equals("LinkGDPR")))
            {
                labelGDPR1.Text = Session.ApplicationParameters.Where(x => x.KeyDict.Equals("LinkGDPR")).FirstOrDefault()?.ValueDict ?? string.Empty;
                gridButton.VerticalOptions = LayoutOptions.End;
            }
            else
            {
                // Without a GDPR link the user cannot register: the consent block and button are
                // hidden and the connection error is shown instead.
                stackGDPR.IsVisible = false;
                buttonRegister.IsVisible = false;
                labelErrorPrivacy.IsVisible = true;
                gridButton.VerticalOptions = LayoutOptions.EndAndExpand;
                _isTimerRunning = true;
                // Device.StartTimer repeats the callback every 5 seconds for as long as the
                // callback returns true.
                Device.StartTimer(TimeSpan.FromSeconds(5), () =>
                {
                    // Checked first so that a stop requested between ticks ends the timer without
                    // another fetch.
                    if (!_isTimerRunning)
                        return false;
                    // The work is immediately marshalled back to the main thread, so the fetch and
                    // the label updates both run there while this callback returns without
                    // waiting.
                    Task.Run(() =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await AutoLoginPage.GetApplicationParameter(Navigation);
                            // An empty parameter list means the fetch brought nothing, so the page
                            // stays blocked and polling continues.
                            if (Session.ApplicationParameters.Count > 0)
                            {
                                if (Session.ApplicationParameters.Any(x => x.KeyDict.Equals("LinkGDPR")))
                                {
                                    labelGDPR1.Text = Session.ApplicationParameters.Where(x => x.KeyDict.Equals("LinkGDPR")).FirstOrDefault()?.ValueDict ?? string.Empty;
                                    gridButton.VerticalOptions = LayoutOptions.End;
                                    stackGDPR.IsVisible = true;
                                    buttonRegister.IsVisible = true;
                                    labelErrorPrivacy.IsVisible = false;
                                    // Stops polling, but only from the next tick, because this
                                    // runs after the tick has already returned.
                                    _isTimerRunning = false;
                                }
                            }
                        });
                    });
                    // This is the flag's value before this tick's fetch finishes, so success is
                    // seen one tick later. A fetch slower than 5 seconds can overlap the next one.
                    return _isTimerRunning;
                });
            }
            // async void, so the constructor does not wait; the colors are applied whenever the
            // storage read completes.
            CheckColor();
        }

        private async void CheckColor()
        {
            try
            {
                // A missing or empty entry leaves the default-constructed AppStyleColor in place.
                string storedStyle = await SecureStorage.GetAsync(NotificationHelper.STYLE);
                AppStyleColor color = new AppStyleColor();
                if (!string.IsNullOrEmpty(storedStyle))
                    color = JsonConvert.DeserializeObject<AppStyleColor>(storedStyle);
                // Session.Style is replaced even when nothing was stored, with a fresh default
                // instance.
                Session.Style = color;
                // The await above may resume off the UI thread, so the control updates are posted
                // to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackParent.BackgroundColor = Session.GetColor(ColorStyle.Background);
                    labelTitle.TextColor = Session.GetColor(ColorStyle.TextColor, false);
                    entryName.TextColor = Session.GetColor(ColorStyle.TextColor, false);
                    entryLastName.TextColor = Session.GetColor(ColorStyle.TextColor, false);
                    entryEmail.TextColor = Session.GetColor(ColorStyle.TextColor, false);
                    entryCompanyName.TextColor = Session.GetColor(ColorStyle.TextColor, false);
                    entryCompanyVat.TextColor = Session.GetColor(ColorStyle.TextColor, false);
                    entryCompanyTelephone.TextColor = Session.GetColor(ColorStyle.TextColor, false);
                    entryRegisteredOffice.TextColor = Session.GetColor(ColorStyle.TextColor, false);
                    entryWebSite.TextColor = Session.GetColor(ColorStyle.TextColor, false);
                    labelPrivate.TextColor = Session.GetColor(ColorStyle.TextColor, false);
                    labelCompany.TextColor = Session.GetColor(ColorStyle.TextColor, false);
                    switchIsCompany.OnColor = Session.GetColor(ColorStyle.TextColor, false);
                    buttonRegister.BackgroundColor = Session.GetColor(ColorStyle.ButtonBackground, false);
                    buttonRegister.TextColor = Session.GetColor(ColorStyle.ButtonTextColor);
                    indicator.Color = Session.GetColor(ColorStyle.TextColor, false);
                });
            }
            catch (Exception ex)
            {
                // Storage or JSON failures are only logged, and the page keeps its XAML colors.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "RegistrationPage", "CheckColor", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        private async void OnBackTapped(object sender, EventArgs e)
        {
            try
            {
                // Polling is stopped before the modal is popped so the timer does not keep
                // fetching for a closed page.
                _isTimerRunning = false;
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "RegistrationPage", "OnBackTapped", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        /// <summary>
        /// The hardware back button must also clear the flag, since it bypasses OnBackTapped.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            _isTimerRunning = false;
            return base.OnBackButtonPressed();
        }

        private void OnIsCompanyToggled(object sender, ToggledEventArgs e)
        {
        }

        private async void OnRegisterClicked(object sender, EventArgs e)
        {
            try
            {
                // Disabling the whole page blocks double submission. Every early return and the
                // catch call EnableComponent to undo this.
                IsEnabled = false;
                indicator.IsVisible = true;
                indicator.IsRunning = true;
                // Name, surname and email are always required; company name and VAT number are
                // required only when _isCompanyDataRequired is set.
                if (string.IsNullOrWhiteSpace(entryName.Text)
                                            || string.IsNullOrWhiteSpace(entryLastName.Text)
                                            || string.IsNullOrWhiteSpace(entryEmail.Text)
                                            || (_isCompanyDataRequired && (string.IsNullOrWhiteSpace(entryCompanyName.Text) || (string.IsNullOrWhiteSpace(entryCompanyVat.Text)))))
                {
                    DependencyService.Get<Helpers.IGetToast>().GetToast("Inserire tutti i campi", "", false);
                    EnableComponent();
                    return;
                }
                try
                {
                    // The MailAddress constructor throws on unparseable input, which the catch
                    // below turns into the same invalid-email toast.
                    MailAddress m = new MailAddress((entryEmail.Text ?? string.Empty).Trim());
                    if (!m.Address.Equals((entryEmail.Text ?? string.Empty).Trim()))
                    {
                        DependencyService.Get<Helpers.IGetToast>().GetToast("Inserire un'email valida", "", false);
                        EnableComponent();
                        return;
                    }
                }
                catch (Exception)
                {
                    DependencyService.Get<Helpers.IGetToast>().GetToast("Inserire un'email valida", "", false);
                    EnableComponent();
                    return;
                }
                // All text is trimmed and null becomes empty. Company fields are sent only when
                // the switch is on, and it always is here.
                CalbeVo.RegisterAccountRequest registerAccount = new CalbeVo.RegisterAccountRequest
                {
                    Name = (entryName.Text ?? string.Empty).Trim(),
                    Surname = (entryLastName.Text ?? string.Empty).Trim(),
                    Email = (entryEmail.Text ?? string.Empty).Trim(),
                    IsPrivate = !switchIsCompany.IsToggled,
                    CompanyVAT = switchIsCompany.IsToggled ? (entryCompanyVat.Text ?? string.Empty).Trim() : string.Empty,
                    CompanyName = switchIsCompany.IsToggled ? (entryCompanyName.Text ?? string.Empty).Trim() : string.Empty,
                    Newsletter = switchGDPR2.IsToggled,
                    IsFromApp = true,
                    Phone = switchIsCompany.IsToggled ? (entryCompanyTelephone.Text ?? string.Empty).Trim() : string.Empty,
                    RegisteredOffice = switchIsCompany.IsToggled ? (entryRegisteredOffice.Text ?? string.Empty).Trim() : string.Empty,
                    Website = switchIsCompany.IsToggled ? (entryWebSite.Text ?? string.Empty).Trim() : string.Empty
                };
                // The popup receives the request, the company flag and this page. The page stays
                // disabled with the spinner running after the push, because nothing in this method
                // re-enables it on the success path.
                await Navigation.PushPopupAsync(new Popup.ConfirmPopup("RegisterUser", "Attenzione!", "Sei sicuro di voler effettuare la registrazione?", "Sì", "No", switchIsCompany.IsToggled, registerAccount, this));
            }
            catch (Exception ex)
            {
                // Any unexpected failure is logged and the page is re-enabled so the user can
                // retry.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoginPage", "OnRegisterClicked", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
                EnableComponent();
            }
        }

        /// <summary>
        /// Reverses the disabling done at the start of OnRegisterClicked by stopping and hiding the
        /// spinner and re-enabling the page. It is public, so it can be called from outside the
        /// page.
        /// </summary>
        public void EnableComponent()
        {
            try
            {
                indicator.IsRunning = false;
                indicator.IsVisible = false;
                IsEnabled = true;
            }
            catch (Exception ex)
            {
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "LoginPage", "EnableComponent", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }
    }
}
