/*
 * Drives a Honeywell AIDC barcode reader through the VirtualScanner contract. Init lists the
 * connected readers, and Use creates a reader for one of them and subscribes to its data. The
 * open, enable and close calls act only once that reader exists, and each scan is passed to
 * OnBarcodeScanned.
 */
using Android.Content;
using Honeywell.AIDC.CrossPlatform;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace MiveRex.WinLssInventory.Droid.Scanners
{
    public class HoneywellScanner : VirtualScanner
    {
        public IList<BarcodeReaderInfo> ConnectedReaders { get; private set; }

        public BarcodeReader BarcodeReader { get; private set; }

        public override bool IsReaderOpened
        {
            get { return this.BarcodeReader?.IsReaderOpened ?? false; }
        }

        /// <summary>
        /// Does not call the base Init, so Scanner.Instance.ClassName is not set by this scanner.
        /// </summary>
        public override async Task Init(Context context = null)
        {
            this.ConnectedReaders = await BarcodeReader.GetConnectedBarcodeReaders();
            
        }

        public override void Use(string name = null)
        {
            // With no connected readers, BarcodeReader stays null and the calls below do nothing.
            if (this.ConnectedReaders != null && this.ConnectedReaders.Count > 0)
            {
                if (string.IsNullOrEmpty(name))
                {
                    // With no name given, the first connected reader is used.
                    name = this.ConnectedReaders[0].ScannerName;
                }

                this.BarcodeReader = new BarcodeReader(name: name);
                this.BarcodeReader.BarcodeDataReady += BarcodeReader_BarcodeDataReady;
            }
        }

        public override Task OpenReaderAsync()
        {
          return  this.BarcodeReader?.OpenAsync() ?? Task.CompletedTask;
        }

        public override async Task EnableReaderAsync(bool enabled = false)
        {
            // The flag goes to the reader as is, and the base call still runs when there is no
            // reader.
            if (this.BarcodeReader != null)
            {
                await this.BarcodeReader.EnableAsync(enabled);
            }
            // The base call raises Scanner.Instance.Ready once the reader is set.
            await base.EnableReaderAsync(enabled);
        }

        public override Task CloseReaderAsync()
        {
            return this.BarcodeReader?.CloseAsync() ?? Task.CompletedTask;
        }

        public async void Dispose()
        {
            // async void: a failure is logged here, as no caller can observe it.
            try
            {
                // Closes the reader before disposing it, then clears the field so later calls see
                // no reader.
                if (this.BarcodeReader == null)
                    return;
                await this.BarcodeReader.CloseAsync();
                this.BarcodeReader.Dispose();
                this.BarcodeReader = null;
            }
            catch (System.Exception e)
            {
                Helpers.Debug.WriteString("[winlss] HoneywellScanner.cs Dispose exception " + e.Message);
            }
        }
        #region Events

        /// <summary>
        /// Forwards the symbology name and data; the base decides whether the scan came too soon
        /// after the previous one.
        /// </summary>
        private void BarcodeReader_BarcodeDataReady(object sender, BarcodeDataArgs e)
        {
            this.OnBarcodeScanned(e.SymbologyName, e.Data);
        }


        #endregion
    }
}
