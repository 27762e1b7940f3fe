/*
 * Registered with the Xamarin.Forms dependency service, this returns the device name reported by
 * Xamarin.Essentials DeviceInfo through the IDeviceName interface.
 */
using System;
using MiveRex.WinLssInventory.Services;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(Melralin.Atom.Droid.Native.DeviceName))]

namespace Melralin.Atom.Droid.Native
{
    public class DeviceName : IDeviceName
    {
        public DeviceName()
        {
        }

        [Obsolete]
        string IDeviceName.DeviceName()
        {
            // Fallback returned when reading DeviceInfo.Name throws.
            string deviceName = "unknown device";

            try
            {
                deviceName = DeviceInfo.Name;
                return deviceName;
            }
            catch (Exception)
            {
            }

            return deviceName;
        }
    }
}
