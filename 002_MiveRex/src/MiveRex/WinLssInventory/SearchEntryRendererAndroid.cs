/*
 * Custom renderer for SearchEntry on Android that copies the element's Padding onto the native
 * control. Each side is cast to int and passed to SetPadding when the renderer is attached to an
 * element.
 */
using System;
using Android.Content;
using MiveRex.WinLssInventory.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(MiveRex.WinLssInventory.Controls.SearchEntry), typeof(MiveRex.WinLssInventory.SearchEntryRendererAndroid))]

namespace MiveRex.WinLssInventory
{
    [Obsolete]
    public class SearchEntryRendererAndroid : EntryRenderer
    {
        BorderEntry borderEntry;

        public SearchEntryRendererAndroid(Context context)
            : base(context)
        {
            
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Nothing is set when the renderer is detached and there is no new element.
            if (e.NewElement == null) return;

            
                if (this.Element is SearchEntry customControl)
                {
                    // The cast truncates, so a padding of 10.7 becomes 10, and SetPadding treats
                    // the values as pixels.
                    int left = (int)customControl.Padding.Left;
                    int top = (int)customControl.Padding.Top;
                    int right = (int)customControl.Padding.Right;
                    int bottom = (int)customControl.Padding.Bottom;

                    Control.SetPadding(left, top, right, bottom);                   
                }
            
        }
    }
}
