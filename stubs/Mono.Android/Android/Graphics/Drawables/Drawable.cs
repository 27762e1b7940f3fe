// Stand-in for Mono.Android's Android.Graphics.Drawables.Drawable: a view background.
namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }
}
