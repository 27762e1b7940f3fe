/*
 * Asynchronous contract for login and auto-login with an optional domain, versioned updates,
 * assembly material picking checks, cover barcode tests and part stock quantities; it extends the
 * marker IService.
 */
using MiveRex.WinLssInventory.Enums;
using MiveRex.WinLssInventory.Models;
using System.Threading.Tasks;

namespace MiveRex.WinLssInventory.Services
{
	public interface IDiamantService : IService
	{
		Task<LoginPayload> Login(string username, string password, string domainName = "");
		Task<LoginPayload> AutoLogin(string username, string hash, string domainName = "");
		Task<UpdateStatus> Update(int version);
		Task<bool> GetIsScannedAllAssyMaterialPickinginList();
		Task<DiamantResult> AddAllNotScannedAssemblyMaterial();
		Task<bool> IsCoverBarcode(string code);
		Task<int> GetPartStockQuantity(string partNo, string lotNo);
  }
}
