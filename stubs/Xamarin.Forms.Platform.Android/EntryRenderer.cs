// Stand-in for Xamarin.Forms.Platform.Android.EntryRenderer: an Entry drawn into a native EditText.
using System;
using Android.Content;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context)
            : base(context)
        {
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use EntryRenderer(Context) instead.")]
        public EntryRenderer()
        {
        }

        /// <summary>
        /// The native EditText exists before subclasses see the new element.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(new EditText(Context));
            }
            base.OnElementChanged(e);
        }
    }
}
