// Stand-in for Mono.Android's Android.Views.Window: an activity's window.
namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        internal Window(View decorView)
        {
            DecorView = decorView;
        }

        public View DecorView { get; }
    }
}
