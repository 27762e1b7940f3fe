// Stand-in for Symbol.XamarinEMDK.Barcode.ScannerException: a scanner call made in the wrong state.
using System;

namespace Symbol.XamarinEMDK.Barcode
{
    public class ScannerException : Exception
    {
        public ScannerException(string message)
            : base(message)
        {
        }
    }
}
