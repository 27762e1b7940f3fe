/*
 * Serves the camera scan page: while the page is visible, its handler is attached to the shared
 * Scanner.Instance.BarcodeScanned event. Each scan copies the scanner's barcode into the public
 * static BarcodeFromCameraItemScanViewModel field and navigates one level back with "..". The
 * AppSession field IsPageRedirectedNow is a 0/1 flag swapped with Interlocked.Exchange, so
 * overlapping scan events cannot start two navigations. OnPageAppearing and OnPageDisappearing
 * must run in pairs so that one handler is attached while the page is shown. The two spinner flags
 * are only ever set to false here.
 */
using System;
using System.Threading;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.NativeControls;
using MiveRex.WinLssInventory.JsonTemplates;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.Services;
using MiveRex.WinLssInventory.Views;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.ViewModels
{
    class CameraItemScanViewModel : ViewModelBase
    {
        private bool _boxViewSpinningIconVisibility;
        private bool _stackLayoutSpinningIconVisibility;
        /// <summary>
        /// Cleared at the start of every scan event, even one that is then skipped because a
        /// navigation is already in progress. It stays null when the scanner holds no barcode.
        /// </summary>
        public static Models.Barcode BarcodeFromCameraItemScanViewModel;

        public Command PageAppearingCommand { get; set; }

        public Command PageDisappearingCommand { get; set; }
        public AsyncCommand GoBackCommand { get; set; }

        public CameraItemScanViewModel()
        {
            PageAppearingCommand = new Command(OnPageAppearing);
            PageDisappearingCommand = new Command(OnPageDisappearing);
            BoxViewSpinningIconVisibility = false;
            StackLayoutSpinningIconVisibility = false;
        }


        public void OnPageAppearing()
        {
            try
            {
                Debug.WriteString($"[winlss] CameraItemScanViewModel.cs OnPageAppearing");
                BoxViewSpinningIconVisibility = false;
                StackLayoutSpinningIconVisibility = false;
                // Adds one handler per appearance. Without the matching removal in
                // OnPageDisappearing, each later appearance would add another, and a single scan
                // would run the handler several times.
                Scanner.Instance.BarcodeScanned += OnBarcodeScanned;
            }
            catch (Exception ex)
            {
                Debug.WriteString($"[winlss] CameraItemScanViewModel.cs OnPageAppearing Exception {ex.Message}");
            }
        }

        public void OnPageDisappearing()
        {
            try
            {
                Scanner.Instance.BarcodeScanned -= OnBarcodeScanned;
            }
            catch (Exception ex)
            {
                Debug.WriteString($"[winlss] CameraItemScanViewModel.cs OnPageDisappearing Exception {ex.Message}");
            }
        }

        protected async void OnBarcodeScanned(object sender, EventArgs e)
        {
            try
            {
                CameraItemScanViewModel.BarcodeFromCameraItemScanViewModel = null;
                // Exchange stores 1 and returns the old value: the first of two quick scans sees 0
                // and goes on, and the second sees 1 and returns before navigating.
                if (Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 1) == 1)
                {
                    Debug.WriteString($"[winlss] CameraItemScanViewModel.cs OnBarcodeScanned GoBack return");
                    return;
                }
                Debug.WriteString($"[winlss] CameraItemScanViewModel.cs OnBarcodeScanned done");
                CameraItemScanViewModel.BarcodeFromCameraItemScanViewModel = Scanner.Instance?.Barcode;
                if (CameraItemScanViewModel.BarcodeFromCameraItemScanViewModel != null)
                {
                    // Navigation happens only for a non-null barcode; otherwise the flag is just
                    // reset and the page stays.
                    NavigationHelper.GoToPageWithoutThreadSafety("..", true);
                }
                // Resets the flag so later scans can navigate; the catch resets it too.
                Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 0);
            }
            catch (Exception ex)
            {
                Debug.WriteString($"[winlss] CameraItemScanViewModel.cs OnBarcodeScanned exception : {ex.Message}");
                Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 0);
            }
        }
        public bool BoxViewSpinningIconVisibility
        {
            get => _boxViewSpinningIconVisibility;
            set => SetProperty(ref _boxViewSpinningIconVisibility, value);
        }

        public bool StackLayoutSpinningIconVisibility
        {
            get => _stackLayoutSpinningIconVisibility;
            set => SetProperty(ref _stackLayoutSpinningIconVisibility, value);
        }
    }
}
