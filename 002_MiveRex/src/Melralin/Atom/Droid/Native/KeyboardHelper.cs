/*
 * Hides the Android soft keyboard through the InputMethodManager, using the focused view of the
 * static MainActivity instance, then clears focus from its window.
 */
using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using MiveRex.WinLssInventory.Services;

[assembly: Xamarin.Forms.Dependency(typeof(Melralin.Atom.Droid.Native.KeyboardHelper))]

namespace Melralin.Atom.Droid.Native
{
    public class KeyboardHelper : IKeyboardHelper
    {
        public KeyboardHelper()
        {
        }

        public void HideKeyboard()
        {
            var appContext = MiveRex.WinLssInventory.Droid.MainActivity.thisInstance.ApplicationContext;

            if (appContext.GetSystemService(Context.InputMethodService) is InputMethodManager imm)
            {
                var activity = MiveRex.WinLssInventory.Droid.MainActivity.thisInstance;
                // When no view has focus, CurrentFocus is null and so is the token.
                var windowToken = activity.CurrentFocus?.WindowToken;

                imm.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
                // Clearing focus from the decor view leaves no control focused after the keyboard
                // is hidden.
                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
