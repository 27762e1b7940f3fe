// Stand-in for Xamarin.CommunityToolkit.Effects.ShadowEffect: the attached shadow properties; they only hold values, as nothing draws shadows here.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>
    /// Attached shadow Color, Radius and offsets; setting one adds nothing to the element's
    /// Effects, unlike the toolkit, where a change attaches the shadow effect.
    /// </summary>
    public static class ShadowEffect
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(ShadowEffect), Color.Default);

        public static readonly BindableProperty RadiusProperty =
            BindableProperty.CreateAttached("Radius", typeof(double), typeof(ShadowEffect), 0.0);

        public static readonly BindableProperty OffsetXProperty =
            BindableProperty.CreateAttached("OffsetX", typeof(double), typeof(ShadowEffect), 0.0);

        public static readonly BindableProperty OffsetYProperty =
            BindableProperty.CreateAttached("OffsetY", typeof(double), typeof(ShadowEffect), 0.0);

        public static Color GetColor(BindableObject element) => (Color)element.GetValue(ColorProperty);

        public static void SetColor(BindableObject element, Color value) => element.SetValue(ColorProperty, value);

        public static double GetRadius(BindableObject element) => (double)element.GetValue(RadiusProperty);

        public static void SetRadius(BindableObject element, double value) => element.SetValue(RadiusProperty, value);

        public static double GetOffsetX(BindableObject element) => (double)element.GetValue(OffsetXProperty);

        public static void SetOffsetX(BindableObject element, double value) => element.SetValue(OffsetXProperty, value);

        public static double GetOffsetY(BindableObject element) => (double)element.GetValue(OffsetYProperty);

        public static void SetOffsetY(BindableObject element, double value) => element.SetValue(OffsetYProperty, value);
    }
}
