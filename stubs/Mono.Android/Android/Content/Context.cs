// Stand-in for Mono.Android's Android.Content.Context.
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views.InputMethods;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";

        PackageManager packageManager;
        AssetManager assets;

        public virtual Context ApplicationContext
        {
            // Null until the device sets DeviceHost.ApplicationContext, unlike Android, where a
            // context always has an application context.
            get { return DeviceHost.ApplicationContext; }
        }

        public virtual string PackageName
        {
            get { return DeviceHost.PackageName; }
        }

        public virtual PackageManager PackageManager
        {
            get { return packageManager ?? (packageManager = new PackageManager()); }
        }

        public virtual AssetManager Assets
        {
            get { return assets ?? (assets = new AssetManager()); }
        }

        /// <summary>
        /// Only the input method service is known; other names give null.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            if (name == InputMethodService)
            {
                return new InputMethodManager();
            }
            return null;
        }

        public virtual void StartActivity(Intent intent)
        {
            DeviceHost.StartActivity(this, intent);
        }
    }
}
