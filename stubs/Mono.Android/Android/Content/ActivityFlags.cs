// Stand-in for Mono.Android's Android.Content.ActivityFlags: intent flags.
using System;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearTop = 0x4000000,
        NewTask = 0x10000000
    }
}
