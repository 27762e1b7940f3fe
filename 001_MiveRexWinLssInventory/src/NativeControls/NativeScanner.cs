/*
 * Keeps one shared Scanner that stores the last barcode and exposes its type and text, plus a
 * Toast helper that shows a message on the main thread through a platform IMessage service.
 */
using System;
using Xamarin.Essentials;

namespace MiveRex.WinLssInventory.NativeControls
{
    public class Scanner
    {
        public string ClassName { get; set; }

        /// <summary>
        /// These are delegate fields rather than events, so any holder of the instance can assign
        /// or invoke them.
        /// </summary>
        public System.EventHandler BarcodeScanned;
        public System.EventHandler Ready;
        public string BarcodeType { get { return Barcode?.BarcodeType; } }
        public string BarcodeText { get { return Barcode?.Text; } }
        public Models.Barcode Barcode { get; set; }
        public string CallerName { get; set; }

        public static Scanner Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Scanner();
                }

                return instance;
            }
        }

        private static Scanner instance;

        /// <summary>
        /// After Clear, BarcodeType and BarcodeText return empty strings instead of null.
        /// </summary>
        public void Clear()
        {
            Barcode = new Models.Barcode();
        }
    }

    public static class Toast
    {
        public static void Show(string text)
        {
            try
            {
                MainThread.InvokeOnMainThreadAsync
                (
                    () =>
                    {
                        Interfaces.IMessage message = Xamarin.Forms.DependencyService.Get<Interfaces.IMessage>();

                        // If no IMessage is registered, nothing is shown.
                        if (message != null)
                            message.ShowToast(text);
                    }
                );
            }
            catch (Exception)
            {
            }
        }
    }
}
