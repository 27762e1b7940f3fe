/*
 * Contract to force the display into portrait orientation.
 */
namespace MiveRex.WinLssInventory.Services
{
	public interface IDisplayRotationService
	{
		void ForcePortrait();
	}
}
