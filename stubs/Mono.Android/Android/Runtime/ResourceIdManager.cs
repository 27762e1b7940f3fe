// Stand-in for Mono.Android's Android.Runtime.ResourceIdManager: called by Resource.Designer.cs; ids need no update here.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
