// Stand-in for Mono.Android's Android.OS.IBinder: a window token.
namespace Android.OS
{
    public interface IBinder
    {
    }
}
