// Stand-in for Mono.Android's Android.Graphics.Drawables.GradientDrawable: a shape with rounded corners and a stroke.
namespace Android.Graphics.Drawables
{
    public class GradientDrawable : Drawable
    {
        public float CornerRadius { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
        }

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }
}
