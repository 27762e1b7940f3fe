// Stand-in for Xamarin.CommunityToolkit.Effects.CornerRadiusEffect: the attached corner radius; it only holds the value, as nothing draws corners here.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class CornerRadiusEffect
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(CornerRadius), typeof(CornerRadiusEffect), default(CornerRadius));

        public static CornerRadius GetCornerRadius(BindableObject element) => (CornerRadius)element.GetValue(CornerRadiusProperty);

        public static void SetCornerRadius(BindableObject element, CornerRadius value) => element.SetValue(CornerRadiusProperty, value);
    }
}
