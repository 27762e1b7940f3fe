/*
 * Undefined is -1, keeping it apart from the three levels starting at zero.
 */
namespace MiveRex.WinLssInventory.Setup
{
	public enum SetupVisibility
	{
		Undefined = -1,
		Public = 0,
		Private = 1,
		Hidden = 2
	}
}
