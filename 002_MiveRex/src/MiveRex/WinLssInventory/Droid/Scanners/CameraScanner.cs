/*
 * Adds nothing to VirtualScanner, so every call gets the base behaviour.
 */
namespace MiveRex.WinLssInventory.Droid.Scanners
{
    public class CameraScanner : VirtualScanner
    {
        public CameraScanner()
        {
            
        }
    }
}
