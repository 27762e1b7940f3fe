/*
 * Shows short Android toasts, either plain or with colours applied through an HTML span and font
 * tag.
 */
using Android.Widget;
using AndroidX.Core.Text;
using MiveRex.WinLssInventory.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(MiveRex.WinLssInventory.Droid.Native.MessageAndroid))]

namespace MiveRex.WinLssInventory.Droid.Native
{
    public class MessageAndroid : IMessage
    {
        public void ShowToast(string message,string foreColor,string backColor)
        {
            // Message and colours go into the markup unescaped, so markup characters in the
            // message are read as HTML; the CSS-colours option lets colour names and values in the
            // style attribute apply.
            Android.Text.ISpanned htmlFormattedString = HtmlCompat.FromHtml($"<span style='background-color:{backColor}'><font color='{foreColor}'>{message}</font></span>", HtmlCompat.FromHtmlOptionUseCssColors);
           
            Toast.MakeText(Android.App.Application.Context, htmlFormattedString,
               ToastLength.Short).Show();

        }
        public void ShowToast(string message)
        {
            Toast.MakeText(Android.App.Application.Context, message,
               ToastLength.Short).Show();

        }
    }
}
