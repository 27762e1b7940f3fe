/*
 * Registers a dependency-service implementation that locks the screen to portrait by setting the
 * orientation on the activity held in Forms.Context.
 */
using MiveRex.WinLssInventory.Services;

[assembly: Xamarin.Forms.Dependency(typeof(MiveRex.WinLssInventory.Droid.Native.DisplayRotation))]

namespace MiveRex.WinLssInventory.Droid.Native
{
    public class DisplayRotation : IDisplayRotationService
    {
        public void ForcePortrait()
        {
            ((Android.App.Activity)Xamarin.Forms.Forms.Context).RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
        }
    }
}
