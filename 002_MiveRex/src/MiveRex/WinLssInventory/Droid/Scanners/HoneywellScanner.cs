using Android.Content;
using Honeywell.AIDC.CrossPlatform;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace MiveRex.WinLssInventory.Droid.Scanners
{
    /// <summary>
    /// Wraps a Honeywell AIDC reader. Use must pick a reader before Open, Enable or Close do
    /// anything useful.
    /// </summary>
    public class HoneywellScanner : VirtualScanner
    {
        public IList<BarcodeReaderInfo> ConnectedReaders { get; private set; }

        public BarcodeReader BarcodeReader { get; private set; }

        public bool IsReaderOpened
        {
            get { return this.BarcodeReader?.IsReaderOpened ?? false; }
        }

        public override async Task Init(Context context = null)
        {
            // Init only lists readers; no reader is opened here, and the base Init (which records
            // the class name on Scanner.Instance) is not called.
            this.ConnectedReaders = await BarcodeReader.GetConnectedBarcodeReaders();
            
        }

        public override void Use(string name = null)
        {
            // With no connected readers, BarcodeReader stays null and the null-conditional calls
            // below return null tasks instead of throwing.
            if (this.ConnectedReaders != null && this.ConnectedReaders.Count > 0)
            {
                if (string.IsNullOrEmpty(name))
                {
                    // An empty or null name falls back to the first listed reader.
                    name = this.ConnectedReaders[0].ScannerName;
                }

                this.BarcodeReader = new BarcodeReader(name: name);
                this.BarcodeReader.BarcodeDataReady += BarcodeReader_BarcodeDataReady;
            }
        }

        public override Task OpenReaderAsync()
        {
          return  this.BarcodeReader?.OpenAsync();
        }

        public override Task EnableReaderAsync(bool enabled = false)
        {
            Task<BarcodeReader.Result> t = this.BarcodeReader?.EnableAsync(true);
            // The base call raises Scanner.Instance.Ready right away, without waiting for the
            // enable result.
            return base.EnableReaderAsync(enabled);
        }

        public override Task CloseReaderAsync()
        {
            return this.BarcodeReader.CloseAsync();
        }

        public async void Dispose()
        {
            await this.BarcodeReader.CloseAsync();
            this.BarcodeReader.Dispose();
            this.BarcodeReader = null;
        }
        #region Events

        /// <summary>
        /// Forwards every read to the shared debounce and dispatch in VirtualScanner.
        /// </summary>
        private void BarcodeReader_BarcodeDataReady(object sender, BarcodeDataArgs e)
        {
            this.OnBarcodeScanned(e.SymbologyName, e.Data);
        }


        #endregion
    }
}
