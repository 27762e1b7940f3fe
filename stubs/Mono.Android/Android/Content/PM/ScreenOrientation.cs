// Stand-in for Mono.Android's Android.Content.PM.ScreenOrientation: an activity's requested orientation.
namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }
}
