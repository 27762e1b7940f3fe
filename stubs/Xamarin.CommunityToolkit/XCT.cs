// Stand-in for Xamarin.CommunityToolkit's XCT: the initializer the app calls; nothing needs setting up here.
namespace Xamarin.CommunityToolkit
{
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}
