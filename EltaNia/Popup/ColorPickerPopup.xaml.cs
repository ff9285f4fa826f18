/*
 * Lets the user pick a color in a popup through three linked inputs: a hex entry, a text entry per
 * RGB channel, and a slider per channel, all kept in sync and mirrored in a preview box. Each
 * change handler sets the shared blockUpdateComponent flag before writing to the other controls,
 * so the change events those writes raise return early instead of bouncing back. RefreshHexValue
 * rebuilds the hex text and the preview from the three sliders. Confirming sends a REFRESH_COLOR
 * message through MessagingCenter and closes the popup, and errors in the handlers are logged
 * through the Logger instance rather than thrown.
 */
using System;
using EltaNia.Helpers;
using EltaNia.Services;
using Rg.Plugins.Popup.Pages;
using CalbeVo;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static EltaNia.Services.Logger;
using Rg.Plugins.Popup.Extensions;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorPickerPopup : PopupPage
    {
        /// <summary>
        /// Re-entrancy guard shared by every change handler: it is true while one handler writes to
        /// other controls, so the events fired by those writes are ignored. Each catch block resets
        /// it to false so that one failure cannot leave all inputs frozen.
        /// </summary>
        private bool blockUpdateComponent = false;
        private string styleId;

        public ColorPickerPopup()
        {
            // Must run before the lines below, since it creates the named controls they configure.
            InitializeComponent();

            // Inizializzazione delle immagini
            imageClose.Source = ImageSource.FromResource($"EltaNia.Images.minimize.png");

            // Inizializzazione stringhe
            labelHex.Text = "Hex";
            entryHex.Placeholder = "Colore esadecimale";
            // Asks for a keyboard that capitalizes characters, in line with the uppercase text
            // that OnHexTextChanged writes back.
            entryHex.Keyboard = Keyboard.Create(KeyboardFlags.CapitalizeCharacter);
            labelTitle.Text = "RGB";
            buttonSelectColor.Text = "Seleziona colore";
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the controls exist before LoadColor
        /// touches entryHex.
        /// </summary>
        public ColorPickerPopup(string styleId) : this()
        {
            this.styleId = styleId;
            LoadColor();
        }

        async void LoadColor()
        {
            try
            {
                // An empty string does not have six hex digits, so OnHexTextChanged leaves the
                // channel entries, sliders and preview unchanged.
                entryHex.Text = String.Empty;
            }
            catch (Exception e)
            {
                // Falls back to a new UserClient when Session.User is null, so reading Username
                // does not throw; every handler below logs the same way.
                INSTANCE.SendLog(new Log(DateTime.Now, nameof(ColorPickerPopup), nameof(LoadColor), String.Empty, e.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }


        /// <summary>
        /// Chiude il popup.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnClosePopup(object sender, EventArgs e)
        {
            // Closes without sending any message, so REFRESH_COLOR subscribers are not notified.
            await Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Notifica la selezione del colore e chiude il popup.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnSelectColorClicked(object sender, EventArgs e)
        {
            try
            {
                string hex = Session.GetHexFromColor(boxPreview.Color);

                // Sent before the popup is popped, with this popup as sender and no color value in
                // the message itself.
                MessagingCenter.Send<object>(this, NotificationHelper.REFRESH_COLOR);

                await Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {
                // On failure the popup stays open and the user sees a toast in addition to the log
                // entry.
                DependencyService.Get<IGetToast>().GetToast("Si è verificato un errore durante il salvataggio del colore.");
                INSTANCE.SendLog(new Log(DateTime.Now, nameof(ColorPickerPopup), nameof(OnSelectColorClicked), String.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }

        private void OnHexTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (blockUpdateComponent)
                {
                    return;
                }

                // Accepts text with or without a leading '#' as long as exactly six characters
                // remain, for example "#FF8000" or "ff8000". Three-digit shorthand, eight-digit
                // ARGB and partial input fall through with no update.
                if (entryHex.Text.Replace("#", "").Length == 6)
                {
                    entryHex.Text = entryHex.Text.ToUpper();
                    // Set before touching the channel entries and sliders, so their own handlers
                    // return early and do not recompute the hex text being typed.
                    blockUpdateComponent = true;

                    Color color = Color.FromHex(entryHex.Text);
                    // Color.FromHex yields channels from 0 to 1, and the cast truncates rather
                    // than rounds, so R = 1.0 gives 255.
                    entryRed.Text = ((int)(color.R * 255)).ToString();
                    entryGreen.Text = ((int)(color.G * 255)).ToString();
                    entryBlue.Text = ((int)(color.B * 255)).ToString();
                    sliderRed.Value = (int)(color.R * 255);
                    sliderGreen.Value = (int)(color.G * 255);
                    sliderBlue.Value = (int)(color.B * 255);
                    boxPreview.Color = color;

                    blockUpdateComponent = false;
                }
            }
            catch (Exception ex)
            {
                blockUpdateComponent = false;
                INSTANCE.SendLog(new Log(DateTime.Now, nameof(ColorPickerPopup), nameof(OnHexTextChanged), String.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }

        private void RefreshHexValue()
        {
            try
            {

                // Convert.ToInt32 rounds a double to the nearest integer, with halves going to the
                // even neighbor, so a slider at 127.5 gives 128 and one at 126.5 gives 126.
                Color color = Color.FromRgb(Convert.ToInt32(sliderRed.Value), Convert.ToInt32(sliderGreen.Value), Convert.ToInt32(sliderBlue.Value));
                // Every caller already holds blockUpdateComponent, so this write does not run
                // OnHexTextChanged's update, which would otherwise rewrite the entries and
                // sliders.
                entryHex.Text = Session.GetHexFromColor(color);
                boxPreview.Color = color;
            }
            catch (Exception ex)
            {
                INSTANCE.SendLog(new Log(DateTime.Now, nameof(ColorPickerPopup), nameof(RefreshHexValue), String.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }

        private void OnRedTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (blockUpdateComponent)
                {
                    return;
                }
                blockUpdateComponent = true;

                // A failed parse of empty or non-numeric text leaves i at 0, so clearing the entry
                // moves the slider to 0. Values above 255 are capped to 255 both in the entry and
                // on the slider, and rewriting the entry here triggers no update because the flag
                // is already set.
                if (Int32.TryParse(this.entryRed.Text, out int i) && i > 255)
                {
                    entryRed.Text = "255";
                    i = 255;
                }
                // The slider change fires OnRedValueChanged, which returns because of the flag;
                // the hex text and preview are refreshed by the next call instead.
                this.sliderRed.Value = i;

                RefreshHexValue();
                blockUpdateComponent = false;
            }
            catch (Exception ex)
            {
                blockUpdateComponent = false;
                INSTANCE.SendLog(new Log(DateTime.Now, nameof(ColorPickerPopup), nameof(OnRedTextChanged), String.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }

        /// <summary>
        /// Same steps as OnRedTextChanged, applied to the green entry and slider.
        /// </summary>
        private void OnGreenTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (blockUpdateComponent)
                {
                    return;
                }
                blockUpdateComponent = true;

                if (Int32.TryParse(this.entryGreen.Text, out int i) && i > 255)
                {
                    entryGreen.Text = "255";
                    i = 255;
                }
                this.sliderGreen.Value = i;

                RefreshHexValue();
                blockUpdateComponent = false;
            }
            catch (Exception ex)
            {
                blockUpdateComponent = false;
                INSTANCE.SendLog(new Log(DateTime.Now, nameof(ColorPickerPopup), nameof(OnGreenTextChanged), String.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }

        /// <summary>
        /// Same steps as OnRedTextChanged, applied to the blue entry and slider.
        /// </summary>
        private void OnBlueTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (blockUpdateComponent)
                {
                    return;
                }
                blockUpdateComponent = true;

                if (Int32.TryParse(this.entryBlue.Text, out int i) && i > 255)
                {
                    entryBlue.Text = "255";
                    i = 255;
                }
                this.sliderBlue.Value = i;

                RefreshHexValue();
                blockUpdateComponent = false;
            }
            catch (Exception ex)
            {
                blockUpdateComponent = false;
                INSTANCE.SendLog(new Log(DateTime.Now, nameof(ColorPickerPopup), nameof(OnBlueTextChanged), String.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }

        private void OnRedValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                if (blockUpdateComponent)
                {
                    return;
                }
                blockUpdateComponent = true;
                // "N0" formats the value as a whole number, so a slider at 200.4 shows "200". The
                // resulting TextChanged on entryRed is ignored because the flag is set.
                this.entryRed.Text = sliderRed.Value.ToString("N0");
                RefreshHexValue();
                blockUpdateComponent = false;
            }
            catch (Exception ex)
            {
                blockUpdateComponent = false;
                INSTANCE.SendLog(new Log(DateTime.Now, nameof(ColorPickerPopup), nameof(OnRedValueChanged), String.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }

        /// <summary>
        /// Mirrors OnRedValueChanged for the green slider and entry.
        /// </summary>
        private void OnGreenValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                if (blockUpdateComponent)
                {
                    return;
                }
                blockUpdateComponent = true;
                this.entryGreen.Text = sliderGreen.Value.ToString("N0");
                RefreshHexValue();
                blockUpdateComponent = false;
            }
            catch (Exception ex)
            {
                blockUpdateComponent = false;
                INSTANCE.SendLog(new Log(DateTime.Now, nameof(ColorPickerPopup), nameof(OnGreenValueChanged), String.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }

        /// <summary>
        /// Mirrors OnRedValueChanged for the blue slider and entry.
        /// </summary>
        private void OnBlueValueChanged(object sender, ValueChangedEventArgs e)
        {
            try
            {
                if (blockUpdateComponent)
                {
                    return;
                }
                blockUpdateComponent = true;
                this.entryBlue.Text = sliderBlue.Value.ToString("N0");
                RefreshHexValue();
                blockUpdateComponent = false;
            }
            catch (Exception ex)
            {
                blockUpdateComponent = false;
                INSTANCE.SendLog(new Log(DateTime.Now, nameof(ColorPickerPopup), nameof(OnBlueValueChanged), String.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo));
            }
        }
    }
}
