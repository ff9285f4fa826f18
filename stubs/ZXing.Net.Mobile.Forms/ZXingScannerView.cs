// Stand-in for the ZXing.Net.Mobile.Forms package: the barcode camera view. There is no camera
// here: the host puts the text it "scans" in ScannedText, and the view hands it back once through
// OnScanResult, as a camera that sees that code would, when scanning is on, a handler is attached
// and the view is showing (its page has appeared under the running app). The torch only keeps its
// state.
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        private Action<Result> onScanResult;
        private bool isScanning;
        private bool scanned;
        private bool waitingForPage;

        /// <summary>
        /// The text that the host "holds in front of the camera"; null (the default) scans nothing.
        /// </summary>
        public static string ScannedText { get; set; }

        public event Action<Result> OnScanResult
        {
            add
            {
                onScanResult += value;
                TryScan();
            }
            remove
            {
                onScanResult -= value;
            }
        }

        public bool IsScanning
        {
            get { return isScanning; }
            set
            {
                isScanning = value;
                if (!value)
                {
                    // Turning scanning off and on again reads the code again, as a camera would.
                    scanned = false;
                }
                TryScan();
            }
        }

        public bool HasTorch
        {
            get { return true; }
        }

        public bool IsTorchOn { get; private set; }

        public void ToggleTorch()
        {
            IsTorchOn = !IsTorchOn;
        }

        private void TryScan()
        {
            if (!isScanning || scanned || onScanResult == null || ScannedText == null)
            {
                return;
            }

            if (!IsShowing())
            {
                // The page is not on screen yet (for example the XAML turns scanning on while the
                // popup is being built), so the scan waits until a page that holds the view appears.
                WaitForPage();
                return;
            }

            scanned = true;
            onScanResult?.Invoke(new Result(ScannedText, null, null, BarcodeFormat.QR_CODE));
        }

        private bool IsShowing()
        {
            Element element = Parent;
            while (element != null && !(element is Application))
            {
                element = element.Parent;
            }
            return element != null;
        }

        private void WaitForPage()
        {
            Application application = Application.Current;
            if (waitingForPage || application == null)
            {
                return;
            }

            waitingForPage = true;
            application.PageAppearing += OnPageAppearing;
        }

        private void OnPageAppearing(object sender, Page page)
        {
            if (!IsShowing())
            {
                return;
            }

            ((Application)sender).PageAppearing -= OnPageAppearing;
            waitingForPage = false;
            TryScan();
        }
    }
}
