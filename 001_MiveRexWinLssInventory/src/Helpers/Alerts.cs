/*
 * Shows four fixed alert dialogs on the app's main page, each built the same way: the work is
 * posted to the UI thread, AppSession.IsAlertShowing is raised, the dialog is awaited until the
 * user dismisses it, and the flag is cleared. Because the methods are async void, callers get
 * control back at the first await and cannot wait for the dialog to close.
 */
using System;
using WinLSS.Helpers;
using Xamarin.Forms;
using MiveRex.WinLssInventory.Properties;

namespace MiveRex.WinLssInventory.Helpers
{
    public class Alerts
    {
        public static async void DisplayLotAndExpirationNotFoundAlert()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                // The flag is set before the dialog and cleared only after the awaited call
                // returns, so it reads true for the whole time the dialog is on screen.
                AppSession.IsAlertShowing = true;
                await Application.Current.MainPage.DisplayAlert("", Resources.InventorySearchPageLotAndExpiryNotFoundAlert, Resources.Ok);
                AppSession.IsAlertShowing = false;
            });
        }

        public static async void DisplayHttpErrorAlert()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                AppSession.IsAlertShowing = true;
                await Application.Current.MainPage.DisplayAlert(Resources.Alert, Resources.HttpError, "ok");
                AppSession.IsAlertShowing = false;
            });
        }

        public static async void DisplayUnknownCodeAlert()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                AppSession.IsAlertShowing = true;
                await Application.Current.MainPage.DisplayAlert(Resources.Alert, Resources.UnknownCode, "ok");
                AppSession.IsAlertShowing = false;
            });
        }

        public static async void DisplayUnsupportedBarcodeFormatAlert()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                AppSession.IsAlertShowing = true;
                await Application.Current.MainPage.DisplayAlert(Resources.Alert, Resources.UnsupportedBarcodeFormat, "ok");
                AppSession.IsAlertShowing = false;
            });
        }
    }
}
