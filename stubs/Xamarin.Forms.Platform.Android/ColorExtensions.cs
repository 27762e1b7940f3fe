// Stand-in for Xamarin.Forms.Platform.Android.ColorExtensions: Xamarin.Forms colours as Android colours.
namespace Xamarin.Forms.Platform.Android
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Color.Default has no components of its own; it becomes opaque black.
        /// </summary>
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            if (self.IsDefault)
            {
                return new global::Android.Graphics.Color(0, 0, 0, 255);
            }
            return new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
        }
    }
}
