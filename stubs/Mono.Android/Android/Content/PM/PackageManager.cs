// Stand-in for Mono.Android's Android.Content.PM.PackageManager and PackageInfo: the device's installed packages.
using System;
using Android.App;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name)
                : base(name)
            {
            }
        }

        /// <summary>
        /// Throws NameNotFoundException when the device does not have the package.
        /// </summary>
        public virtual PackageInfo GetPackageInfo(string packageName, int flags)
        {
            string versionName = DeviceHost.FindPackage?.Invoke(packageName);
            if (versionName == null)
            {
                throw new NameNotFoundException(packageName);
            }
            return new PackageInfo { PackageName = packageName, VersionName = versionName };
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
    }
}
