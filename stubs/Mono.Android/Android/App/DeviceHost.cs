// Stand-in plumbing (not part of Android's API): the hooks through which the device executable
// (stubs/AndroidDevice) plays the Android system's part for the stand-in classes.
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public static class DeviceHost
    {
        /// <summary>The application context (Application.Context); set by the device at start.</summary>
        public static Context ApplicationContext;

        /// <summary>Starts the activity an intent names, or hands any other intent to the system.</summary>
        public static Action<Context, Intent> StartActivity;

        /// <summary>Reports what the device shows or plays outside the app's pages (toasts, sounds).</summary>
        public static Action<string> Report;

        /// <summary>The version name of an installed package, or null when the device lacks it.</summary>
        public static Func<string, string> FindPackage;

        /// <summary>The app's package name (Context.PackageName); the device may change it.</summary>
        public static string PackageName = "com.miverex.winlssinventory";

        /// <summary>Runs an activity's OnCreate(Bundle) as the system does.</summary>
        public static void CreateActivity(Activity activity, Bundle savedInstanceState)
        {
            activity.PerformCreate(savedInstanceState);
        }

        /// <summary>Runs an activity's OnResume as the system does.</summary>
        public static void ResumeActivity(Activity activity)
        {
            activity.PerformResume();
        }

        /// <summary>Runs an activity's OnPause as the system does.</summary>
        public static void PauseActivity(Activity activity)
        {
            activity.PerformPause();
        }
    }
}
