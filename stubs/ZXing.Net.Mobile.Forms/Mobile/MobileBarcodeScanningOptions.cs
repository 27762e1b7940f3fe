// Stand-in for ZXing.Mobile.MobileBarcodeScanningOptions: what the scanner view decodes.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        // The formats the scanner reads; empty or null reads any.
        public List<BarcodeFormat> PossibleFormats { get; set; }

        // Decoding hints; a barcode the device shows is always read whole, so they change nothing here.
        public bool AutoRotate { get; set; }

        public bool TryHarder { get; set; }
    }
}
