// Stand-in for Xamarin.Essentials.DeviceInfo: the device's name, here the host machine's name.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;
    }
}
