// Stand-in for Mono.Android's Java.IO.FileDescriptor: an open asset; here it only knows the asset's name.
namespace Java.IO
{
    public class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }
}
