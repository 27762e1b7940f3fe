/*
 * Wraps the static XCT.Init call in an instance method that callers can invoke.
 */
namespace Xamarin.CommunityToolkit.Initializer
{
    using Xamarin.CommunityToolkit;
    using Xamarin.CommunityToolkit.Helpers;

    internal sealed class XCTInitCaller
    {
        public void CallInit()
        {
            XCT.Init();
        }
    }
}
