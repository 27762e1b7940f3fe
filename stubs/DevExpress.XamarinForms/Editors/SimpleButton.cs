// Stand-in for DevExpress.XamarinForms.Editors.SimpleButton: a Xamarin.Forms Button with an icon and extra appearance properties.
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors
{
    /// <summary>
    /// A click (Button.SendClicked) runs Command and raises Clicked as any Button does; the extra
    /// properties only hold appearance values.
    /// </summary>
    public class SimpleButton : Button
    {
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(SimpleButton), null);
        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(SimpleButton), Color.Default);
        public static readonly BindableProperty PressedIconColorProperty = BindableProperty.Create(nameof(PressedIconColor), typeof(Color), typeof(SimpleButton), Color.Default);
        public static readonly BindableProperty IconHorizontalPositionProperty = BindableProperty.Create(nameof(IconHorizontalPosition), typeof(HorizontalIconPosition), typeof(SimpleButton), HorizontalIconPosition.Left);
        public static readonly BindableProperty HorizontalContentAlignmentProperty = BindableProperty.Create(nameof(HorizontalContentAlignment), typeof(TextAlignment), typeof(SimpleButton), TextAlignment.Center);
        public static readonly BindableProperty VerticalContentAlignmentProperty = BindableProperty.Create(nameof(VerticalContentAlignment), typeof(TextAlignment), typeof(SimpleButton), TextAlignment.Center);
        public static readonly BindableProperty CornerModeProperty = BindableProperty.Create(nameof(CornerMode), typeof(CornerMode), typeof(SimpleButton), CornerMode.Round);
        public static new readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(SimpleButton), default(CornerRadius));
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(SimpleButton), 0d);
        public static readonly BindableProperty PressedBackgroundColorProperty = BindableProperty.Create(nameof(PressedBackgroundColor), typeof(Color), typeof(SimpleButton), Color.Default);
        public static readonly BindableProperty DisabledBackgroundColorProperty = BindableProperty.Create(nameof(DisabledBackgroundColor), typeof(Color), typeof(SimpleButton), Color.Default);
        public static readonly BindableProperty PressedTextColorProperty = BindableProperty.Create(nameof(PressedTextColor), typeof(Color), typeof(SimpleButton), Color.Default);

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public Color IconColor
        {
            get { return (Color)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }

        public Color PressedIconColor
        {
            get { return (Color)GetValue(PressedIconColorProperty); }
            set { SetValue(PressedIconColorProperty, value); }
        }

        public HorizontalIconPosition IconHorizontalPosition
        {
            get { return (HorizontalIconPosition)GetValue(IconHorizontalPositionProperty); }
            set { SetValue(IconHorizontalPositionProperty, value); }
        }

        /// <summary>
        /// XAML also writes "Left"/"Right", which TextAlignment's converter reads as Start/End.
        /// </summary>
        public TextAlignment HorizontalContentAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        public TextAlignment VerticalContentAlignment
        {
            get { return (TextAlignment)GetValue(VerticalContentAlignmentProperty); }
            set { SetValue(VerticalContentAlignmentProperty, value); }
        }

        public CornerMode CornerMode
        {
            get { return (CornerMode)GetValue(CornerModeProperty); }
            set { SetValue(CornerModeProperty, value); }
        }

        /// <summary>
        /// Per-corner radius ("10" or "0,5,0,5" in XAML), in place of Button's single int.
        /// </summary>
        public new CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public double BorderThickness
        {
            get { return (double)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public Color PressedBackgroundColor
        {
            get { return (Color)GetValue(PressedBackgroundColorProperty); }
            set { SetValue(PressedBackgroundColorProperty, value); }
        }

        public Color DisabledBackgroundColor
        {
            get { return (Color)GetValue(DisabledBackgroundColorProperty); }
            set { SetValue(DisabledBackgroundColorProperty, value); }
        }

        public Color PressedTextColor
        {
            get { return (Color)GetValue(PressedTextColorProperty); }
            set { SetValue(PressedTextColorProperty, value); }
        }
    }
}
