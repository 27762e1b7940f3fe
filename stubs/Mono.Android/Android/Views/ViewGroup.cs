// Stand-in for Mono.Android's Android.Views.ViewGroup: a view that holds other views.
using Android.Content;

namespace Android.Views
{
    public class ViewGroup : View
    {
        public ViewGroup(Context context)
            : base(context)
        {
        }
    }
}
