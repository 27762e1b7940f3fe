// Stand-in for Mono.Android's Android.Views.InputMethods.InputMethodManager: the soft keyboard service.
using Android.OS;

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// The device shows no soft keyboard, so there is never one to hide.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            return false;
        }
    }

    public enum HideSoftInputFlags
    {
        None = 0
    }
}
