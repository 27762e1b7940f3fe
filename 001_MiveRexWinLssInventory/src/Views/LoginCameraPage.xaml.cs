/*
 * Scans camera frames for several barcode formats and passes each decoded result to the shared
 * Scanner singleton, then raises its BarcodeScanned event for any listener. The constructor
 * configures and starts scanning, while appearing and disappearing switch frame analysis on and
 * off.
 */
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.NativeControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;

namespace MiveRex.WinLssInventory.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginCameraPage : ContentPage
	{
		public LoginCameraPage()
		{
			InitializeComponent();

			// AutoRotate and TryHarder spend more time per frame for more reliable decoding.
			scanView.Options = new MobileBarcodeScanningOptions
			{
				PossibleFormats = new System.Collections.Generic.List<ZXing.BarcodeFormat> { ZXing.BarcodeFormat.DATA_MATRIX, ZXing.BarcodeFormat.QR_CODE, ZXing.BarcodeFormat.AZTEC, ZXing.BarcodeFormat.EAN_13, ZXing.BarcodeFormat.CODABAR, ZXing.BarcodeFormat.CODE_128, ZXing.BarcodeFormat.CODE_39, ZXing.BarcodeFormat.CODE_93 },
				AutoRotate = true,
				TryHarder = true
			};

			scanView.IsScanning = true;
		}

		public void scanView_OnScanResult(ZXing.Result result)
		{
			try
			{
				// A null result still yields a Barcode with null format and text, and the event is
				// still raised.
				var barcodeFormat = result == null ? null : result.BarcodeFormat.ToString();
				var text = result?.Text;

				Scanner.Instance.Barcode = new Barcode(barcodeFormat, text);

				// A listener's exception is caught below and only logged.
				Scanner.Instance.BarcodeScanned?.Invoke(this, System.EventArgs.Empty);
			}
			catch (System.Exception ex)
			{
				Debug.WriteString($@"[winlss] !!!Exception!!! LoginPage.xaml.cs scanView_OnScanResult : {ex.Message}");
			}

			Debug.WriteString($@"[winlss] LoginPage.xaml.cs this.scanView.IsScanning = true;");
		}

		private void ContentPage_Appearing(object sender, System.EventArgs e)
		{
			Debug.WriteString($@"[winlss] LoginPage.xaml.cs ContentPage_Appearing;");

			scanView.IsAnalyzing = true;
		}

		private void ContentPage_Disappearing(object sender, System.EventArgs e)
		{
			// Stops decoding while the page is hidden, so no results fire in the background.
			scanView.IsAnalyzing = false;
		}
	}
}
