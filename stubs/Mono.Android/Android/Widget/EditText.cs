// Stand-in for Mono.Android's Android.Widget.TextView and EditText: the native text entry under an entry renderer.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context)
            : base(context)
        {
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
        }
    }
}
