/*
 * Custom renderer for BorderEntry on Android that replaces the native control's background with a
 * GradientDrawable. The drawable takes its corner radius and border color from the Forms element's
 * EntryCornerRadius and EntryBorderColor properties.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using MiveRex.WinLssInventory.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(MiveRex.WinLssInventory.Controls.BorderEntry), typeof(MiveRex.WinLssInventory.BorderEntryRendererAndroid))]

namespace MiveRex.WinLssInventory
{
    [Obsolete]
    public class BorderEntryRendererAndroid : EntryRenderer
    {
        BorderEntry borderEntry;

        public BorderEntryRendererAndroid(Context context)
            : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // The background is built only on first attach; later element changes do not redraw
            // it.
            if (e.OldElement == null)
            {
                borderEntry = (BorderEntry)e.NewElement;
                GradientDrawable gd = new GradientDrawable();
                gd.SetCornerRadius((float)borderEntry.EntryCornerRadius);
                // The stroke width is 2 in Android pixels, so it does not scale with screen
                // density.
                gd.SetStroke(2, borderEntry.EntryBorderColor.ToAndroid());
                Control.SetBackground(gd);

            }
        }
    }
}
