// Stand-in for Mono.Android's Android.OS.Environment: the shared storage folders.
using System.IO;

namespace Android.OS
{
    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
        public const string DirectoryDocuments = "Documents";

        /// <summary>
        /// Shared storage is the "sdcard" folder in the home folder (the device's data folder).
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            string home = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
            return new Java.IO.File(Path.Combine(home, "sdcard", type));
        }
    }
}
