// Stand-in for Mono.Android's Android.Net.Uri.
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string uriString;

        internal Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri FromFile(Java.IO.File file)
        {
            // The path is not percent-encoded, unlike Android.
            return new Uri("file://" + file.AbsolutePath);
        }

        public override string ToString()
        {
            return uriString;
        }
    }
}
