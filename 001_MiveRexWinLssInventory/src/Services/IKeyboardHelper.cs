/*
 * Contract to hide the on-screen keyboard.
 */
namespace MiveRex.WinLssInventory.Services
{
	public interface IKeyboardHelper
	{
		void HideKeyboard();
	}
}
