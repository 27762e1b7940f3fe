/*
 * Kind of data a filter compares; values follow declaration order from zero.
 */
namespace MiveRex.WinLssInventory.Enums
{
	public enum FilterDataType
	{
		Boolean,
    Date,
    Number,
    String
	}
}
