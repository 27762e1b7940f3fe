// Stand-in for Mono.Android's Android.App.Activity: the lifecycle the device drives and the members the app uses.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        Window window;

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Android calls this one only for activities that persist across reboots; its base hands on
        /// to OnCreate(Bundle).
        /// </summary>
        public virtual void OnCreate(Bundle savedInstanceState, PersistableBundle persistentState)
        {
            OnCreate(savedInstanceState);
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        /// <summary>
        /// The device decides what happens after back reaches the activity (nothing here closes it).
        /// </summary>
        public virtual void OnBackPressed()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>
        /// No view of the stand-in takes focus, so there is no focused view.
        /// </summary>
        public virtual View CurrentFocus
        {
            get { return null; }
        }

        public virtual Window Window
        {
            get
            {
                if (window == null)
                {
                    window = new Window(new View(this));
                }
                return window;
            }
        }

        public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        // Entry points for DeviceHost, which plays the system's part.
        internal void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        internal void PerformResume()
        {
            OnResume();
        }

        internal void PerformPause()
        {
            OnPause();
        }
    }
}
