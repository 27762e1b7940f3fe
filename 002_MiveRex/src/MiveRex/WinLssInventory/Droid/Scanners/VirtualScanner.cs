/*
 * Base class for hardware scanners: subclasses override the reader lifecycle of Init, Use,
 * OpenReaderAsync, EnableReaderAsync and CloseReaderAsync. Each scan they receive goes through
 * OnBarcodeScanned, which drops repeats within 100 ms and publishes the barcode to the shared
 * Scanner singleton and to MessagingCenter.
 */
using Android.Content;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.NativeControls;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Droid.Scanners
{
    /// <summary>
    /// Fiziksel barkod okuyucular için kullanıyoruz.
    /// </summary>
    public class VirtualScanner
    {
        public string BarcodeType { get; private set; }
        public string BarcodeText { get; private set; }

        // fazladan okuma engeli geliyordu düzeltmek için koydum.
        private long _barcodeScannedTimestamp = 0;
        public virtual bool IsReaderOpened
        {

            get { return true; }
        }

        protected virtual void OnBarcodeScanned(string barcodeType, string barcodeText)
        {
            try
            {
                // fazladan okuma engeli geliyordu düzeltmek için koydum.
                long timestamp1 =  _barcodeScannedTimestamp + 100;
                long timestamp2 =  DateTimeOffset.Now.ToUnixTimeMilliseconds();
                // Example: a last accepted scan at 5000 ms gives timestamp1 5100, so a scan at
                // 5050 is skipped and one at 5100 passes. Skipped scans leave the stored time
                // unchanged, so the window counts from the last accepted one.
                if (timestamp1 > timestamp2)
                {
                    Helpers.Debug.WriteString("[winlss] VirtualScanner.cs OnBarcodeScanned skip");
                    return;
                }

                Helpers.Debug.WriteString("[winlss] VirtualScanner.cs OnBarcodeScanned timestamp1 " + timestamp1 + " timestamp2 " + timestamp2);

                _barcodeScannedTimestamp =  DateTimeOffset.Now.ToUnixTimeMilliseconds();
                this.BarcodeType = barcodeType;
                this.BarcodeText = barcodeText;


                Barcode barcode = new Barcode(barcodeType, barcodeText);
                // Barcode is stored before the event fires, so handlers can read it from
                // Scanner.Instance; MessagingCenter also sends it with Application.Current as
                // sender under the key BarcodeScanned.
                Scanner.Instance.Barcode = barcode;
                Scanner.Instance.BarcodeScanned?.Invoke(this, EventArgs.Empty);
                MessagingCenter.Send<Application, object>(Application.Current, "BarcodeScanned", barcode);
            }
            catch (Exception ex) { Helpers.Debug.WriteString("[winlss] VirtualScanner.cs OnBarcodeScanned exception " + ex.Message + " "); }
        }
        public virtual Task Init(Context context = null)
        {
            #region Event register edilemiyor çözemedim. Scanner classına BarcodeScanned referansı veremiyor. Android SDK Tiplerine Forms SDK SCanner Classı dinlenemiyor. Bundan dolayı MessagingCenter kullanıldı ama çok gecikmeli çalışıyor.
            // Stores the runtime type's full name, so a subclass that calls this base Init is
            // recorded under its own name.
            Scanner.Instance.ClassName = this.GetType().FullName;
            #endregion
            return Task.CompletedTask;
        }

        public virtual void Use(string name = null)
        {
        }

        public virtual Task OpenReaderAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task EnableReaderAsync(bool enabled = false)
        {
            // Ready is raised whatever the flag's value; subclasses call this after enabling their
            // reader.
            Scanner.Instance.Ready?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public virtual Task CloseReaderAsync()
        {
            return Task.CompletedTask;
        }
    }
}
