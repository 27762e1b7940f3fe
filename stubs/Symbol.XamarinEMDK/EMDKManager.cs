// Stand-in for Symbol.XamarinEMDK.EMDKManager: connects to the EMDK service and hands out its features.
using System.Threading;
using Android.App;
using Android.Content;
using Symbol.XamarinEMDK.Barcode;

namespace Symbol.XamarinEMDK
{
    public class EMDKManager : Java.Lang.Object
    {
        const string ServicePackage = "com.symbol.emdk.emdkservice";

        public interface IEMDKListener
        {
            void OnOpened(EMDKManager p0);
            void OnClosed();
        }

        public enum FEATURE_TYPE
        {
            Barcode
        }

        BarcodeManager barcodeManager;

        EMDKManager()
        {
        }

        /// <summary>
        /// Fails when the device lacks the EMDK service. Otherwise the listener's OnOpened comes later,
        /// posted to the calling thread's looper (a pool thread when it has none), never inline.
        /// </summary>
        public static EMDKResults GetEMDKManager(Context context, IEMDKListener listener)
        {
            if (DeviceHost.FindPackage?.Invoke(ServicePackage) == null)
            {
                return new EMDKResults(EMDKResults.STATUS_CODE.Failure);
            }

            EMDKManager manager = new EMDKManager();
            SynchronizationContext looper = SynchronizationContext.Current;
            if (looper != null)
            {
                looper.Post(_ => listener.OnOpened(manager), null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(_ => listener.OnOpened(manager));
            }
            return new EMDKResults(EMDKResults.STATUS_CODE.Success);
        }

        public Java.Lang.Object GetInstance(FEATURE_TYPE featureType)
        {
            if (barcodeManager == null)
            {
                barcodeManager = new BarcodeManager();
            }
            return barcodeManager;
        }

        /// <summary>
        /// Releases the feature and the scanners got from it.
        /// </summary>
        public void Release(FEATURE_TYPE featureType)
        {
            barcodeManager?.ReleaseDevices();
            barcodeManager = null;
        }

        public void Release()
        {
            Release(FEATURE_TYPE.Barcode);
        }
    }
}
