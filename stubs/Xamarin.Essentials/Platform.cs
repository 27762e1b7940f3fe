// Stand-in for Xamarin.Essentials.Platform (Android): the activity hooks the head calls. Nothing here asks for
// permissions (the device grants what the app asks), so there is nothing to set up or to answer.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
