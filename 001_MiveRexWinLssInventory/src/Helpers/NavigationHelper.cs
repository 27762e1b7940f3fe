/*
 * Runs Shell navigation on the main thread, with a shared flag in AppSession that drops a GoToPage
 * call while another is in flight.
 */
using Xamarin.Forms;
using WinLSS.Helpers;
using System.Threading;


namespace MiveRex.WinLssInventory.Helpers
{
    public class NavigationHelper
    {
        private static int _lasttimestamp;

        public static async void GoToPage(string name, bool animate = true)
        {
            try {
                // Exchange sets the flag to 1 and returns its old value. An old 1 means a
                // navigation is running, and the call is dropped unless more than 4000 ms have
                // passed since _lasttimestamp.
                if (1 == Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 1)) {
                    if (System.Environment.TickCount > _lasttimestamp + 4000) {
                        Debug.WriteString("[winlss] NavigationHelper.cs GoToPage Navigation blocked.. but, because timestamp its allowed");
                    } else {
                        Debug.WriteString($"[winlss] NavigationHelper.cs GoToAsync blocked");
                        return;
                    }
                }
                _lasttimestamp = System.Environment.TickCount;
                await Device.InvokeOnMainThreadAsync(async () => {
                    await Xamarin.Forms.Shell.Current.GoToAsync(name, animate);
                });
                // Skipped when GoToAsync throws, so the flag stays 1 and later calls pass only
                // after the 4-second window.
                Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);
            } catch (System.Exception e) {
                Debug.WriteString($"[winlss] NavigationHelper.cs GoToPage Exception while going to page {name} {e.Message} ");
            }
        }

        public static async void GoToPageWithoutThreadSafety(string name, bool animate = true) {
                try {
                    await Device.InvokeOnMainThreadAsync(async () => {
                        await Xamarin.Forms.Shell.Current.GoToAsync(name, animate);
                    });
                    // Recorded after navigation finishes. This restarts GoToPage's 4-second window
                    // even though this method never sets the flag.
                    _lasttimestamp = System.Environment.TickCount;
                } catch (System.Exception e) {
                    Debug.WriteString($"[winlss] NavigationHelper.cs GoToPageWithoutThreadSafety Exception while going to page {name} {e.Message} ");
                }
        }
    }
}
