/*
 * Filter kinds pinned to values zero through three, so reordering keeps their numbers.
 */
namespace MiveRex.WinLssInventory.Enums
{
	public enum FilterType
	{
		Select = 0,
		Range = 1,
		Search = 2,
		FullText = 3
	}
}
