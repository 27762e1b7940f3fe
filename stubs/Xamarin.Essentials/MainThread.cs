// Stand-in for Xamarin.Essentials.MainThread: hands the work on to Xamarin.Forms' main thread (Device).
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }

        // The task completes (or faults) once the action has run on the main thread.
        public static Task InvokeOnMainThreadAsync(Action action)
        {
            return Device.InvokeOnMainThreadAsync(action);
        }
    }
}
