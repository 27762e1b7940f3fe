// Stand-in for the Xamarin.CommunityToolkit.UI.Views namespace: the app imports it but uses none of its views, so it holds no public type.
namespace Xamarin.CommunityToolkit.UI.Views
{
    internal static class NamespaceAnchor
    {
    }
}
