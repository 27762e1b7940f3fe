// Stand-in for Mono.Android's Android.OS.Build and BuildVersionCodes: the device's Android version.
namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device runs Android 11.</summary>
            public static BuildVersionCodes SdkInt
            {
                get { return BuildVersionCodes.R; }
            }
        }
    }

    public enum BuildVersionCodes
    {
        M = 23,
        N = 24,
        R = 30
    }
}
