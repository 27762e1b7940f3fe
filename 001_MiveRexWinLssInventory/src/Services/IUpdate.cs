/*
 * Installs an application update from bytes and a file name; reports the current version.
 */
using System.Threading.Tasks;

namespace MiveRex.WinLssInventory.Services
{
  public interface IUpdate
  {
    Task UpdateApplication(byte[] data, string name);
    string GetAppVersion();
  }
}
