/*
 * Opens byte data as a named file; exposes documents and downloads paths.
 */
namespace MiveRex.WinLssInventory.Interfaces
{
	public interface IFileHelper
	{
		void OpenFile(byte[] data, string name);

		string DirectoryDocuments { get; }
		string DirectoryDownloads { get; }
	}
}
