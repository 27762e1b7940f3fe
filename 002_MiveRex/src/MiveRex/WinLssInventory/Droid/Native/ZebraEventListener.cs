/*
 * Obtains the Zebra EMDK manager: the constructor requests it with this object as listener, and
 * Initialize waits until the OnOpened callback has stored it.
 */
using Android.Content;
using Android.Runtime;
using Symbol.XamarinEMDK;
using System;
using System.Threading;
using System.Threading.Tasks;
namespace MiveRex.WinLssInventory.Droid.Native
{
    public class ZebraEventListener : Java.Lang.Object, EMDKManager.IEMDKListener
    {
        public EMDKManager EMDKManager { get; private set; }

        public ZebraEventListener(Context context)
        {
            EMDKResults results = EMDKManager.GetEMDKManager(context, this);
            if (results.StatusCode != EMDKResults.STATUS_CODE.Success)
            {
                throw new Exception("EMDK Manager exception");
            }
        }
        public async Task<bool> Initialize()
        {
            // Spins on a thread-pool thread for at most 20000 ms until OnOpened sets EMDKManager;
            // the continuation runs on every outcome, so cancellation never throws here and the
            // result only says whether the manager arrived.
            CancellationTokenSource cts = new CancellationTokenSource(20000);
            CancellationToken token = cts.Token;
            await Task.Run(() =>
            {
                do
                {
                } while (!token.IsCancellationRequested && this.EMDKManager == null);
            }, token).ContinueWith((t) =>
            {
                cts.Dispose();
                cts = null;
            });
            return this.EMDKManager != null;
        }

        #region EMDKManager.IEMDKListener Members

        public void OnOpened(EMDKManager manager)
        {
            this.EMDKManager = manager;
        }

        /// <summary>
        /// Releases and forgets the manager, so a later Initialize would wait for OnOpened again.
        /// </summary>
        public void OnClosed()
        {
            if (this.EMDKManager != null)
            {
                this.EMDKManager.Release();
                this.EMDKManager = null;
            }
        }

        #endregion
    }
}
