/*
 * Contract with two switches: set camera input or set scanner input.
 */
namespace MiveRex.WinLssInventory.Services
{
	public interface IScannerManagementService
	{
		void SetCamera();
		void SetScanner();
	}
}
