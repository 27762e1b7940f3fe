// Stand-in for Mono.Android's Android.Widget.Toast: a short message; showing it reports "toast: TEXT" to the device.
using Android.App;
using Android.Content;
using Java.Lang;

namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public static Toast MakeText(Context context, ICharSequence text, ToastLength duration)
        {
            return new Toast(text?.ToString());
        }

        /// <summary>
        /// This stub shows nothing on screen, unlike Android; it only hands the text to
        /// DeviceHost.Report.
        /// </summary>
        public void Show()
        {
            DeviceHost.Report?.Invoke("toast: " + text);
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }
}
