// Stand-in for ZXing.Net.Mobile.Forms.ZXingDefaultOverlay: the overlay over the camera preview, showing TopText.
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Holds only TopText; the library's overlay also has BottomText and a torch button.
    /// </summary>
    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty TopTextProperty =
            BindableProperty.Create(nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);

        public ZXingDefaultOverlay()
        {
            var topLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Start };
            topLabel.SetBinding(Label.TextProperty, new Binding(nameof(TopText), source: this));
            Children.Add(topLabel);
        }

        public string TopText
        {
            get => (string)GetValue(TopTextProperty);
            set => SetValue(TopTextProperty, value);
        }
    }
}
