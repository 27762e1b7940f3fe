// Stand-in for AndroidX.Core.Text.HtmlCompat (Xamarin.AndroidX.Core): HTML to styled text; the text kept is what shows.
using System.Net;
using System.Text.RegularExpressions;
using Android.Text;

namespace AndroidX.Core.Text
{
    public static class HtmlCompat
    {
        public const int FromHtmlOptionUseCssColors = 256;

        /// <summary>
        /// This stub ignores flags and strips every tag, while Android turns br and p into line
        /// breaks.
        /// </summary>
        public static ISpanned FromHtml(string source, int flags)
        {
            string text = WebUtility.HtmlDecode(Regex.Replace(source ?? "", "<[^>]*>", ""));
            return new Spanned(text);
        }

        class Spanned : Java.Lang.Object, ISpanned
        {
            readonly string text;

            public Spanned(string text)
            {
                this.text = text;
            }

            public override string ToString()
            {
                return text;
            }
        }
    }
}
