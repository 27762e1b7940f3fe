// Stand-in for Mono.Android's Android.Content.Res.AssetManager and AssetFileDescriptor: the app's packaged assets.
using Java.IO;

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object
    {
        public AssetFileDescriptor OpenFd(string fileName)
        {
            return new AssetFileDescriptor(new FileDescriptor(fileName));
        }
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(FileDescriptor fileDescriptor)
        {
            FileDescriptor = fileDescriptor;
        }

        public FileDescriptor FileDescriptor { get; }

        /// <summary>
        /// Always 0 here, unlike Android, which gives the asset's real offset.
        /// </summary>
        public long StartOffset
        {
            get { return 0; }
        }

        public long Length
        {
            get { return 0; }
        }
    }
}
