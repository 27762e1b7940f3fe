/*
 * Implements ISetupService by forwarding each call unchanged to the shared SetupDatabase.Current
 * instance. Arguments pass through as given, including null page, limit, sort and filter values
 * and the Undefined visibility default.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.Setup;

namespace MiveRex.WinLssInventory.Services
{
	public class SetupService : ISetupService
	{
		public static SetupDatabase Database { get; private set; }

		#region ISetupService

		/// <summary>
		/// Each method returns the database task itself without async or await, so the caller
		/// awaits the database operation directly, and its results and errors arrive unchanged.
		/// </summary>
		public Task<int> DeleteItem(SetupItem item)
		{
			return SetupDatabase.Current.DeleteItem(item);
		}

		public Task<SetupItem> GetItem(int id)
		{
			return SetupDatabase.Current.GetItem(id);
		}

		public Task<SetupItem> GetItem(string name)
		{
			return SetupDatabase.Current.GetItem(name);
		}

		public Task<List<SetupItem>> GetItems(SetupVisibility visibility = SetupVisibility.Undefined)
		{
			return SetupDatabase.Current.GetItems(visibility);
		}

		public Task<List<SetupItem>> GetItems(string name)
		{
			return SetupDatabase.Current.GetItems(name);
		}

		public Task<PagedData<SetupItem[]>> GetItemsAsync(int? page, int? limit, string sort, string filter)
		{
			return SetupDatabase.Current.GetItemsAsync(page, limit, sort, filter);
		}

		public Task<int> SaveItem(SetupItem item)
		{
			return SetupDatabase.Current.SaveItem(item);
		}

		#endregion
	}
}
