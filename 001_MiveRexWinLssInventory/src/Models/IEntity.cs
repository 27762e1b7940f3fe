/*
 * Two identity contracts: IEntity keys by a string Id, IEntityBase by an int Id.
 */
namespace MiveRex.WinLssInventory.Models
{
	public interface IEntity
	{
		string Id { get; set; }
	}

	public interface IEntityBase
	{
		int Id { get; set; }
	}
}
