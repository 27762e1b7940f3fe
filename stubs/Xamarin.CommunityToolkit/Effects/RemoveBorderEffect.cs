// Stand-in for Xamarin.CommunityToolkit.Effects.RemoveBorderEffect: a routing effect; no platform draws entry borders here.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public class RemoveBorderEffect : RoutingEffect
    {
        public RemoveBorderEffect()
            : base("Xamarin.CommunityToolkit.Effects.RemoveBorderEffect")
        {
        }
    }
}
