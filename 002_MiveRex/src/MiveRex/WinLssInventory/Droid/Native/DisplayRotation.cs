using MiveRex.WinLssInventory.Services;

namespace MiveRex.WinLssInventory.Droid.Native
{
    public class DisplayRotation : IDisplayRotationService
    {
        /// <summary>
        /// Requires Forms.Context to be an Activity; the cast throws otherwise.
        /// </summary>
        public void ForcePortrait()
        {
            ((Android.App.Activity)Xamarin.Forms.Forms.Context).RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
        }
    }
}
