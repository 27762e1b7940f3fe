/*
 * Contract for playing an audio file chosen by its file name.
 */
namespace MiveRex.WinLssInventory.Services
{
	public interface IAudio
	{
		void PlayAudioFile(string fileName);
	}
}
