// Stand-in for Xamarin.Essentials.Permissions: the app imports it (using static) but calls none of its members.
namespace Xamarin.Essentials
{
    public static class Permissions
    {
    }
}
