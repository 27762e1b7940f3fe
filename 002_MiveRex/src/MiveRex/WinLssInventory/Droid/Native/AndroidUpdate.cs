/*
 * Writes an Android package's bytes into the app's personal folder, asks the system installer to
 * open it, and reports the installed version name. UpdateApplication hands the work to InstallApk,
 * which keeps the file inside that folder through CombineInside. From Android 7.0 on, InstallApk
 * also uses the Context and FileProvider authority that AutoUpdate.Init must store first. The
 * Dependency attribute registers the class so shared Forms code can resolve it as IUpdate.
 */
using Android.Content;
using AndroidX.Core.Content;
using MiveRex.WinLssInventory.Services;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Application = Android.App.Application;
using Environment = System.Environment;

[assembly: Xamarin.Forms.Dependency(typeof(MiveRex.WinLssInventory.Droid.Native.AndroidUpdate))]

namespace MiveRex.WinLssInventory.Droid.Native
{
    public class AndroidUpdate : IUpdate
    {
        public Task UpdateApplication(byte[] data, string name)
        {

            var t = Task.Run(async () =>
            {
                return this.InstallApk(data, name);
            });
            // Result waits only until InstallApk reaches its first await, by which point the file
            // work is done, and yields InstallApk's own task, so awaiting the returned task covers
            // the whole sequence.
            return t.Result;
        }

        public string GetAppVersion()
        {


            Context context = Application.Context;
            
            var appinfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);

            return appinfo.VersionName ?? "";
        }

        async Task InstallApk(byte[] data, string name)
        {
          
            // Every exception, a rejected name included, is caught and dropped, so the task
            // completes normally even when nothing was installed.
            try
            {
                // Get the app's personal folder.
                string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Combine the folder with the file name.
                string fileName = CombineInside(documentsPath, name);

                // All .apk files in the folder are deleted, an older copy under this same name
                // too; a name rejected by CombineInside throws first and leaves them in place.
                var oldapkPaths = Directory.GetFiles(documentsPath).Where(i => Path.GetExtension(i) == ".apk");
                foreach (var filePath in oldapkPaths)
                    File.Delete(filePath);

                File.WriteAllBytes(fileName, data);

                // Install it
                Intent intent = new Intent(Intent.ActionView);
                Android.Net.Uri apkUri = null;
                // Below API 24 a plain file URI is used; from then on a FileProvider content URI
                // is built from AutoUpdate's Context and Authority.
                if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.N)
                {
                    apkUri = Android.Net.Uri.FromFile(new Java.IO.File(fileName));
                }
                else
                {
                    apkUri = AndroidX.Core.Content.FileProvider.GetUriForFile(AutoUpdate.Context, AutoUpdate.Authority, new Java.IO.File(fileName));
                }

                intent.SetDataAndType(apkUri, "application/vnd.android.package-archive");
                intent.SetFlags(ActivityFlags.GrantReadUriPermission);
                intent.AddFlags(ActivityFlags.NewTask);
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra(Intent.ExtraNotUnknownSource, true);

                await Task.Delay(5000);
                // Install the new app version from filesystem
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    AutoUpdate.Context.StartActivity(intent);
                });
                // The main-thread start is not awaited, so this delay only keeps the task open
                // after the installer is launched; with both delays the method takes about 10
                // seconds.
                await Task.Delay(5000);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Example with base /x/files: "a.apk" gives /x/files/a.apk, while "../a.apk" resolves to
        /// /x/a.apk and throws; the trailing separator keeps /x/files2/a.apk from counting as
        /// inside /x/files.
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

    /// <summary>
    /// Static store read by both AndroidUpdate and FileHelper when they build content URIs and
    /// start the installer, so Init has to run before either does.
    /// </summary>
    public static class AutoUpdate
    {
        public static Context Context
        { get; set; }

        public static string Authority { get; set; }
        public static void Init(Context activity, string fileProviderAuthority)
        {
            Context = activity;
            Authority = fileProviderAuthority;
        }
    }
}
