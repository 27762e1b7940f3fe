/*
 * Source of search input: typed on a keyboard or read by a scanner.
 */
namespace MiveRex.WinLssInventory.Enums
{
	public enum SearchInput
	{
		Keyboard,
		Scanner
	}
}
