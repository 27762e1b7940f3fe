// Stand-in for Symbol.XamarinEMDK.Barcode.ScanDataCollection: the outcome of a read and the barcodes it got.
using System.Collections.Generic;

namespace Symbol.XamarinEMDK.Barcode
{
    public class ScanDataCollection : Java.Lang.Object
    {
        /// <summary>The EMDK label types the app tells apart.</summary>
        public enum LabelType
        {
            QRCODE,
            DATAMATRIX,
            EAN13
        }

        public class ScanData : Java.Lang.Object
        {
            internal ScanData(LabelType labelType, string data)
            {
                LabelType = labelType;
                Data = data;
            }

            public LabelType LabelType { get; }
            public string Data { get; }
        }

        readonly List<ScanData> scanData;

        internal ScanDataCollection(params ScanData[] scanData)
        {
            this.scanData = new List<ScanData>(scanData);
        }

        /// <summary>
        /// Always Success in this stub, unlike the EMDK, where Result reports the read's actual
        /// outcome and can be a failure code.
        /// </summary>
        public ScannerResults Result
        {
            get { return ScannerResults.Success; }
        }

        public IList<ScanData> GetScanData()
        {
            return scanData;
        }
    }

    /// <summary>Stand-in for Symbol.XamarinEMDK.Barcode.ScannerResults: Value 0 is success.</summary>
    public class ScannerResults : Java.Lang.Object
    {
        public static readonly ScannerResults Success = new ScannerResults(0);

        ScannerResults(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
