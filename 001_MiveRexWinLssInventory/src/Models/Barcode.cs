namespace MiveRex.WinLssInventory.Models
{
    public class Barcode
    {
        public string ProductCode { get; set; }
        public string Lot { get; set; }
        public string ExpirationDate { get; set; }

        /// <summary>
        /// QR/Barcode Format
        /// </summary>
        public string BarcodeType { get; set; }
        /// <summary>
        /// QR/Barcode Text
        /// </summary>
        public string Text { get; private set; }
        /// <summary>
        /// Previewed QR/Barcode Text, i.e. - Text cropped in the middle with '...' if the text is too long.
        /// </summary>
        public string PreviewText => !string.IsNullOrEmpty(Text) && Text.Length > 20 ? Text.Substring(0, 8) + "..." + Text.Substring(Text.Length - 8) : Text;

        /// <summary>
        /// Defaults to empty strings so that PreviewText and Scanner's pass-throughs never see null
        /// here.
        /// </summary>
        public Barcode()
        {
            BarcodeType = string.Empty;
            Text = string.Empty;
        }

        /// <summary>
        /// Null arguments are turned into empty strings; ProductCode, Lot and ExpirationDate are
        /// left null.
        /// </summary>
        public Barcode(string barcodeType, string text)
        {
            this.BarcodeType = barcodeType ?? string.Empty;
            this.Text = text ?? string.Empty;
        }
    }
}
