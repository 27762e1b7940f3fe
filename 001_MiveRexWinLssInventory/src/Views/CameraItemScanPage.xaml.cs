/*
 * Camera scan page that decodes a fixed set of barcode formats and publishes each result through
 * the shared Scanner singleton. Scanning starts once in the constructor, and Appearing and
 * Disappearing only switch frame analysis on and off.
 */
using DevExpress.XamarinForms.Editors;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.NativeControls;
using System;
using ZXing;
using ZXing.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CameraItemScanPage : ContentPage
    {
        public CameraItemScanPage()
        {
            InitializeComponent();

            // Only the listed formats are decoded. TryHarder favours accuracy over speed, and
            // AutoRotate also tries rotated frames.
            scanView.Options = new MobileBarcodeScanningOptions
            {
                PossibleFormats = new System.Collections.Generic.List<BarcodeFormat>
                 {
                     BarcodeFormat.DATA_MATRIX,
                     BarcodeFormat.QR_CODE,
                     BarcodeFormat.AZTEC,
                     BarcodeFormat.EAN_13,
                     BarcodeFormat.CODABAR,
                     BarcodeFormat.CODE_128,
                     BarcodeFormat.CODE_39,
                     BarcodeFormat.CODE_93,
                 },
                AutoRotate = true,
                TryHarder = true
            };
            scanView.IsScanning = true;
        }

        public void scanView_OnScanResult(ZXing.Result result)
        {
            try
            {
                // A null result gives null format and text, and a Barcode is still built from
                // them.
                string barcodeFormat = result?.BarcodeFormat.ToString();
                string barcodeText = result?.Text;
                // The Barcode is stored before the event fires, so handlers can read it from
                // Scanner.Instance.
                Scanner.Instance.Barcode = new Barcode(barcodeFormat, barcodeText);
                Scanner.Instance.BarcodeScanned?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                // Exceptions, including those thrown by event subscribers, are logged and
                // swallowed here.
                Debug.WriteString($"[winlss] CameraItemScanPage.xaml.cs scanView_OnScanResult Exception: {e.Message}");
            }
            Debug.WriteString("[winlss] CameraItemScanPage.xaml.cs this.scanView.IsScanning = true;");
        }

        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            Debug.WriteString("[winlss] CameraItemScanPage.xaml.cs ContentPage_Appearing;");
            scanView.IsAnalyzing = true;
        }

        private void ContentPage_Disappearing(object sender, EventArgs e)
        {
            // Stops decoding so a hidden page publishes no barcodes.
            scanView.IsAnalyzing = false;
            Debug.WriteString("[winlss] CameraItemScanPage.xaml.cs ContentPage_Disappearing;");
        }
    }
}
