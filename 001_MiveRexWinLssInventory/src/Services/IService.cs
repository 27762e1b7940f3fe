/*
 * IService is an empty marker that service contracts such as ISetupService and IDiamantService
 * extend; ISetupService lists, pages, fetches, saves and deletes Setup.SetupItem records
 * asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Models;

namespace MiveRex.WinLssInventory.Services
{
	public interface IService
	{
	}
}
namespace MiveRex.WinLssInventory.Services
{
	public interface ISetupService: IService
	{
		/// <summary>
		/// Visibility defaults to Undefined (-1), the SetupVisibility member outside the zero-based
		/// levels.
		/// </summary>
		Task<List<Setup.SetupItem>> GetItems(Setup.SetupVisibility visibility = Setup.SetupVisibility.Undefined);
		Task<List<Setup.SetupItem>> GetItems(string name);
		Task<PagedData<Setup.SetupItem[]>> GetItemsAsync(int? page, int? limit, string sort, string filter);
		Task<Setup.SetupItem> GetItem(int id);
		Task<Setup.SetupItem> GetItem(string name);
    Task<int> SaveItem(Setup.SetupItem item);
    Task<int> DeleteItem(Setup.SetupItem item);
	}
}
