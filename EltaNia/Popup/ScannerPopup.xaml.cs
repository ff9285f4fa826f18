/*
 * Hosts a ZXing scan view in a popup, hides the torch button when the camera has none, and passes
 * the first decoded text to OnScannerScanResult subscribers before closing itself. The torch and
 * close taps adjust the same scan view. Errors in those taps are logged with the session's user
 * and device info instead of being rethrown.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace EltaNia.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScannerPopup : PopupPage
    {
        public delegate void OnScanResultDelegate(string text);

        /// <summary>
        /// Raised once per scanning run, because the handler clears IsScanning before raising it.
        /// </summary>
        public event OnScanResultDelegate OnScannerScanResult;

        public ScannerPopup()
        {
            InitializeComponent();

            imageTorch.Source = ImageSource.FromResource("EltaNia.Images.torch.png");
            imageClose.Source = ImageSource.FromResource("EltaNia.Images.cancel_blk.png");

            // Hiding the frame keeps the torch tap out of reach on devices whose scanner reports
            // no torch.
            if (!_scanView.HasTorch)
            {
                frameTorch.IsVisible = false;
            }
        }

        public void Handle_OnScanResult(Result result)
        {
            // ZXing raises OnScanResult off the UI thread, so stopping the scanner, raising the
            // event and popping must run on the main thread. Frames queued before the first one
            // stopped the scanner are let go.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result != null && _scanView.IsScanning)
                {
                    _scanView.IsScanning = false;
                    // A result with null text is passed on as an empty string, so subscribers
                    // never receive null.
                    OnScannerScanResult(result.Text ?? string.Empty);

                    await Navigation.PopPopupAsync();
                }
            });
        }

        private void OnTorchTapped(object sender, EventArgs e)
        {
            try
            {
                _scanView.ToggleTorch();

                // The icon is picked after toggling: with the torch on, the torch_off image is
                // shown.
                if (_scanView.IsTorchOn)
                {
                    imageTorch.Source = ImageSource.FromResource("EltaNia.Images.torch_off.png");
                }
                else
                {
                    imageTorch.Source = ImageSource.FromResource("EltaNia.Images.torch.png");
                }
            }
            catch (Exception exception)
            {
                // Session.User may be null, so a blank UserClient stands in to supply the
                // username.
                Services.Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "ScannerPage", "OnTorchTapped", string.Empty, exception.ToString(), string.Empty, (Services.Session.User ?? new CalbeVo.UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
            }
        }

        private async void OnCloseTapped(object sender, EventArgs e)
        {
            try
            {
                // Clearing IsScanning before popping makes any result frame that is still queued
                // fail the check in Handle_OnScanResult.
                _scanView.IsScanning = false;
                await Navigation.PopPopupAsync();
            }
            catch (Exception exception)
            {
                Services.Logger.INSTANCE.SendLog(new CalbeVo.Log(DateTime.Now, "ScannerPage", "OnCloseTapped", string.Empty, exception.ToString(), string.Empty, (Services.Session.User ?? new CalbeVo.UserClient()).Username, Services.Session.DeviceInfo, string.Empty));
            }
        }
    }
}
