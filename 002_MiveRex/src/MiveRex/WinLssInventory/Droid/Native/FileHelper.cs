/*
 * Gives shared code the public Documents and Downloads paths and a path in the app's personal
 * folder. It also provides OpenFile, which writes a package there and starts the system installer
 * much as AndroidUpdate.InstallApk does, but synchronously and with no delays. The Dependency
 * attribute registers the class for Xamarin.Forms resolution.
 */
using Android.OS;
using MiveRex.WinLssInventory.Interfaces;
using System;
using System.IO;
using System.Linq;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(MiveRex.WinLssInventory.Droid.Native.FileHelper))]

namespace MiveRex.WinLssInventory.Droid.Native
{
    public class FileHelper : MiveRex.WinLssInventory.Interfaces.IFileHelper
    {

        public string DirectoryDocuments { get { return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).AbsolutePath; } }
        public string DirectoryDownloads { get { return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDownloads).AbsolutePath; } }
        /// <summary>
        /// The name is joined with Path.Combine without the CombineInside check, so an absolute
        /// name comes back as is.
        /// </summary>
        public string GetLocalFilePath(string filename)
        {


            // Get the app's personal folder.
            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // Combine the folder with the file name.
            return Path.Combine(documentsPath, filename);
        }

        /// <summary>
        /// Exceptions are not caught here: a name outside the folder makes CombineInside throw
        /// before any old package is deleted.
        /// </summary>
        public void OpenFile(byte[] data, string name)
        {
            // Get the app's personal folder.
            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // Combine the folder with the file name.
            string fileName = CombineInside(documentsPath, name);

            var oldapkPaths = Directory.GetFiles(documentsPath).Where(i => Path.GetExtension(i) == ".apk");
            foreach (var filePath in oldapkPaths)
                File.Delete(filePath);

            File.WriteAllBytes(fileName, data);

            // Install it
            Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
            Android.Net.Uri apkUri = null;
            // The file-URI branch is taken below API 23 here; from 23 on, the FileProvider URI
            // needs AutoUpdate.Init to have run.
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M)
            {
                apkUri = Android.Net.Uri.FromFile(new Java.IO.File(fileName));
            }
            else
            {
                apkUri = AndroidX.Core.Content.FileProvider.GetUriForFile(AutoUpdate.Context, AutoUpdate.Authority, new Java.IO.File(fileName));
            }

            intent.SetDataAndType(apkUri, "application/vnd.android.package-archive");
            intent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
            // Started at once on the calling thread, with only the read-permission flag set.
            AutoUpdate.Context.StartActivity(intent);
        }

        /// <summary>
        /// Same rule as in AndroidUpdate: the resolved path must start with the folder plus a
        /// separator, or ArgumentException is thrown.
        /// </summary>
        private static string CombineInside(string baseDirectory, string name)
        {
            string basePath = Path.GetFullPath(baseDirectory);
            string fullPath = Path.GetFullPath(Path.Combine(basePath, name));
            string prefix = basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? basePath : basePath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
                throw new ArgumentException("File name must stay inside the app folder.", nameof(name));
            return fullPath;
        }
    }

}
