/*
 * Contract for showing a short toast message to the user.
 */
namespace MiveRex.WinLssInventory.Interfaces
{
	public interface IMessage
	{
		void ShowToast(string message);
	}
}
