/*
 * Implements the EMDK manager listener with empty OnOpened and OnClosed callbacks; the constructor
 * keeps the given MainActivity in a private field.
 */
using System;
using Symbol.XamarinEMDK;

namespace Melralin.Atom.Droid
{
    public class EventListener : Java.Lang.Object, EMDKManager.IEMDKListener
    {
        private MiveRex.WinLssInventory.Droid.MainActivity mainActivity;

        public EventListener(MiveRex.WinLssInventory.Droid.MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
        }

        void EMDKManager.IEMDKListener.OnClosed()
        {
        }

        void EMDKManager.IEMDKListener.OnOpened(EMDKManager p0)
        {
        }
    }
}
