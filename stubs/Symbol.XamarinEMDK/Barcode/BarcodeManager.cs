// Stand-in for Symbol.XamarinEMDK.Barcode.BarcodeManager: the barcode feature; the device has one built-in reader.
using System.Collections.Generic;

namespace Symbol.XamarinEMDK.Barcode
{
    public class BarcodeManager : Java.Lang.Object
    {
        public enum DeviceIdentifier
        {
            Default
        }

        readonly List<Scanner> devices = new List<Scanner>();

        internal BarcodeManager()
        {
        }

        public IList<ScannerInfo> SupportedDevicesInfo
        {
            get { return new List<ScannerInfo> { new ScannerInfo() }; }
        }

        public Scanner GetDevice(DeviceIdentifier deviceIdentifier)
        {
            Scanner scanner = new Scanner();
            devices.Add(scanner);
            return scanner;
        }

        internal void ReleaseDevices()
        {
            foreach (Scanner scanner in devices)
            {
                scanner.Release();
            }
            devices.Clear();
        }
    }

    public class ScannerInfo : Java.Lang.Object
    {
    }
}
