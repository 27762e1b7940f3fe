// Stand-in for Mono.Android's Android.OS.PersistableBundle: state kept across reboots.
namespace Android.OS
{
    public class PersistableBundle : Java.Lang.Object
    {
    }
}
