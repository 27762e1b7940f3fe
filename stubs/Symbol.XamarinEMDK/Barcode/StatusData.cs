// Stand-in for Symbol.XamarinEMDK.Barcode.StatusData: the scanner's state in a Status event.
namespace Symbol.XamarinEMDK.Barcode
{
    public class StatusData : Java.Lang.Object
    {
        public enum ScannerStates
        {
            Idle
        }

        internal StatusData(ScannerStates state)
        {
            State = state;
        }

        public ScannerStates State { get; }
    }
}
