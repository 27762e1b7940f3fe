/*
 * Contract returning the device name as a string through a method.
 */
namespace MiveRex.WinLssInventory.Services
{
	public interface IDeviceName
	{
		string DeviceName();
	}
}
