/*
 * Drives a Zebra scanner through the EMDK. Init creates a ZebraEventListener and waits up to 20
 * seconds for its manager, and Use gets the barcode manager and the default device.
 * OpenReaderAsync attaches data and status handlers with the hardware trigger, and
 * EnableReaderAsync enables the device; from then on each idle status starts another read.
 * CloseReaderAsync and Dispose tear the pieces down in reverse order.
 */
using Android.Content;
using MiveRex.WinLssInventory.Droid.Native;
using MiveRex.WinLssInventory.Helpers;
using Symbol.XamarinEMDK;
using Symbol.XamarinEMDK.Barcode;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Droid.Scanners
{
    public class ZebraScanner : VirtualScanner
    {
        private ZebraEventListener eventListener;
        private BarcodeManager barcodeManager;
        private Symbol.XamarinEMDK.Barcode.Scanner scanner;

        /// <summary>
        /// Hides rather than overrides the base property, so through a VirtualScanner reference
        /// true is returned; this version reads the scanner directly and needs Use to have found a
        /// device.
        /// </summary>
        public new bool IsReaderOpened
        {
            get { return this.scanner.IsEnabled; }
        }

        /// <summary>
        /// Cancel, disable and release failures are only logged; the handlers are still removed and
        /// the field ends null either way.
        /// </summary>
        private void DeInitScanner()
        {

            if (this.scanner != null)
            {
                try
                {

                    this.scanner.CancelRead();

                    this.scanner.Disable();

                }
                catch (ScannerException e)
                {
                    WinLssInventory.Helpers.Debug.WriteString("[winlss] ZebraScanner.cs DeInitScanner ScannerException " + e.Message + " " + e.StackTrace);
                }


                this.scanner.Data -= OnScanReceived;
                this.scanner.Status -= OnStatusChanged;



                try
                {
                    this.scanner.Release();

                }
                catch (ScannerException e)
                {
                    WinLssInventory.Helpers.Debug.WriteString("[winlss] ZebraScanner.cs DeInitScanner ScannerException " + e.Message + " " + e.StackTrace);
                }
                this.scanner = null;
            }
        }

        /// <summary>
        /// Throws if the EMDK manager cannot be requested or has not opened within the listener's
        /// 20 seconds.
        /// </summary>
        public async override Task Init(Context context)
        {
            this.eventListener = new ZebraEventListener(context);
            bool eventListenerInitialized = await this.eventListener.Initialize();
            if (!eventListenerInitialized)
            {
                throw new Exception("EMDK Initialization error");
            }
            // emdk manager is initialized.
        }

        /// <summary>
        /// The scanner stays null when the listener, manager or feature is missing, or when no
        /// supported device is reported; any exception is only logged, and OpenReaderAsync and
        /// EnableReaderAsync then do nothing.
        /// </summary>
        public override void Use(string name = null)
        {
            try
            {

                this.barcodeManager =
                (BarcodeManager)this.eventListener?.EMDKManager?.GetInstance(EMDKManager.FEATURE_TYPE.Barcode);

                if (this.barcodeManager != null)
                {
                    if (this.barcodeManager.SupportedDevicesInfo?.Count> 0)
                    {
                        this.scanner = this.barcodeManager.GetDevice(BarcodeManager.DeviceIdentifier.Default);
                    }
                }
            }
            catch(Exception ex)
            {
                Debug.WriteString("[winlss] ZebraScanner.cs Use Excepion: " + ex.Message);
            }
        }

        public override Task OpenReaderAsync()
        {
            // Use found no reader: there is nothing to open.
            if (this.scanner == null)
                return Task.CompletedTask;
            // Each call adds another subscription to both events.
            this.scanner.Data += OnScanReceived;
            this.scanner.Status += OnStatusChanged;
            this.scanner.TriggerType = Symbol.XamarinEMDK.Barcode.Scanner.TriggerTypes.Hard;
            return Task.CompletedTask;
        }

        #region Events

        private void OnScanReceived(object sender, Symbol.XamarinEMDK.Barcode.Scanner.DataEventArgs args)
        {
            try
            {
                // A result value of 0 is treated as success, and every label in the batch goes to
                // OnBarcodeScanned. Because the base drops scans within 100 ms of the last
                // accepted one, a second label handled within 100 ms of the first is skipped.
                if (args.P0.Result.Value == 0)
                {
                    IList<Symbol.XamarinEMDK.Barcode.ScanDataCollection.ScanData> scanDataList = args.P0.GetScanData();

                    foreach (Symbol.XamarinEMDK.Barcode.ScanDataCollection.ScanData data in scanDataList)
                    {
                        this.OnBarcodeScanned(data.LabelType.ToString(), data.Data);
                    }
                }
            }
            catch (Exception e) { WinLssInventory.Helpers.Debug.WriteString("[winlss] ZebraScanner.cs OnScanReceived exception " + e.Message); }

        }

        private async void OnStatusChanged(object sender, Symbol.XamarinEMDK.Barcode.Scanner.StatusEventArgs args)
        {
            try
            {
                // Each time the scanner returns to Idle a new read is started, so reading
                // continues without further calls from outside.
                if (args?.P0?.State == Symbol.XamarinEMDK.Barcode.StatusData.ScannerStates.Idle)
                {
                    this.scanner.Read();
                }
            }
            catch (Exception e) { WinLssInventory.Helpers.Debug.WriteString("[winlss] ZebraScanner.cs OnScanReceived exception " + e.Message); }

        }

        #endregion

        public override Task EnableReaderAsync(bool enabled = false)
        {
            // The scanner is enabled whatever the flag's value; the base then raises Ready.
            this.scanner?.Enable();
            return base.EnableReaderAsync(enabled);
        }

        public override Task CloseReaderAsync()
        {
            this.DeInitScanner();
            // The barcode feature is released even when no scanner was found, and barcodeManager
            // keeps its reference.
            this.eventListener?.EMDKManager?.Release(EMDKManager.FEATURE_TYPE.Barcode);
            return base.CloseReaderAsync();
        }

        public void Dispose()
        {
            // Releases the scanner directly, without the cancel, disable and handler removal done
            // in DeInitScanner, then disposes the manager and the listener.
            if (this.scanner != null)
            {
                this.scanner.Release();
                this.scanner = null;
            }
            if (this.barcodeManager != null)
            {
                this.barcodeManager.Dispose();
                this.barcodeManager = null;
            }
            if (this.eventListener != null)
            {
                this.eventListener.Dispose();
                this.eventListener = null;
            }
        }
    }
}
