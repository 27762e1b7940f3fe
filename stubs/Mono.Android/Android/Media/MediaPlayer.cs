// Stand-in for Mono.Android's Android.Media.MediaPlayer: playing reports "sound: ASSET" to the device.
using System;
using System.Threading;
using Android.App;
using Java.IO;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        // Completion arrives on the looper of the thread that made the player, else on a pool thread.
        readonly SynchronizationContext looper = SynchronizationContext.Current;
        string source;

        public event EventHandler Completion;

        /// <summary>
        /// Throws when the player already holds a source (IllegalStateException on Android).
        /// </summary>
        public void SetDataSource(FileDescriptor fd, long offset, long length)
        {
            if (source != null)
            {
                throw new InvalidOperationException("MediaPlayer already has a data source.");
            }
            source = fd.Name;
        }

        public void Prepare()
        {
        }

        /// <summary>
        /// The sound plays at once and ends later: Completion is posted, not raised inline.
        /// </summary>
        public void Start()
        {
            DeviceHost.Report?.Invoke("sound: " + source);
            if (looper != null)
            {
                looper.Post(_ => Completion?.Invoke(this, EventArgs.Empty), null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(_ => Completion?.Invoke(this, EventArgs.Empty));
            }
        }

        public void Stop()
        {
        }

        public void Release()
        {
            source = null;
        }
    }
}
