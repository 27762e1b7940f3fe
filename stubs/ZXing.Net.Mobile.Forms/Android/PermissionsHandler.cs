// Stand-in for ZXing.Net.Mobile.Android.PermissionsHandler: the activity hands on permission results. The
// stand-in never asks for the camera permission (the device grants it), so there is nothing to answer.
namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
