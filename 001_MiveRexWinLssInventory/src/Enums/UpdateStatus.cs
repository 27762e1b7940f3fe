/*
 * Result returned by IDiamantService.Update: nothing done, updated, or error.
 */
namespace MiveRex.WinLssInventory.Enums
{
	public enum UpdateStatus
	{
		None,
		Updated,
		Error
	}
}
