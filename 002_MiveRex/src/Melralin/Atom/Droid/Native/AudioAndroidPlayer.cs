using System;
using Android.App;
using Android.Media;
using MiveRex.WinLssInventory.Services;

namespace Melralin.Atom.Droid.Native
{
    /// <summary>
    /// Plays short sound files from the app assets through one MediaPlayer shared by all instances.
    /// </summary>
    public class AudioAndroidPlayer : IAudio
    {
        static MediaPlayer player;

        public AudioAndroidPlayer()
        {
        }

        /// <summary>
        /// Releases the shared player once a sound ends, so the next call starts from a fresh
        /// MediaPlayer.
        /// </summary>
        private void OnCompletion(object sender, EventArgs e)
        {
            try
            {
                player?.Stop();
                player?.Release();
                player = null;
            }
            catch (Exception)
            {

            }
        }

        public void PlayAudioFile(string fileName)
        {
            try
            {
                // A player is only reused while a sound is still playing; SetDataSource on a
                // player that already holds a source throws, and the catch then releases it.
                if (player == null)
                {
                    player = new MediaPlayer();
                }

                if (player != null)
                {
                    using (var fd = Application.Context.Assets.OpenFd(fileName))
                    {
                        player.SetDataSource(fd.FileDescriptor, fd.StartOffset, fd.Length);
                    }
                    // Subscribed after the data source is set, so a failure on open or set leaves
                    // no handler on this player.
                    player.Completion += OnCompletion;
                    // Prepare runs synchronously, which is acceptable only for small asset files.
                    player.Prepare();
                    player.Start();
                }
            }
            catch (Exception)
            {
                // The player is released, and the next call creates a new one.
                player?.Release();
                player = null;
            }
        }
    }
}
