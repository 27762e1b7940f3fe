/*
 * Handler contract matching the AsyncCompletedEventHandler signature for finished downloads.
 */
using System.ComponentModel;

namespace MiveRex.WinLssInventory.Services
{
	public interface IDownloader
	{
		void Completed(object sender, AsyncCompletedEventArgs e);
	}
}
