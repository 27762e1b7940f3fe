// Stand-in for AndroidX.Core.Content.FileProvider (Xamarin.AndroidX.Core): shares an app file as a content:// uri.
using Android.Content;
using Android.Net;

namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// content://AUTHORITY/root/ABSOLUTE-PATH, as a provider that shares the whole file system names it.
        /// </summary>
        public static Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            return new Uri("content://" + authority + "/root" + file.AbsolutePath);
        }
    }
}
