// Stand-in for Mono.Android's Android.Widget.LinearLayout.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context)
            : base(context)
        {
        }
    }
}
