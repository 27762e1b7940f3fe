/*
 * Backs the login instructions page, whose button chooses between the camera and a hardware
 * scanner through the platform IScannerManagementService. When the page appears, it waits three
 * seconds, switches the service to the camera and sets the camera icon on the passed button. The
 * toggle flips ApplicationSettings.IsCameraUsedForScanning and makes the service and icon follow
 * the new value, and Continue navigates to LoginCameraPage.
 */
using System;
using System.Threading.Tasks;
using DevExpress.XamarinForms.Editors;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.Services;
using MiveRex.WinLssInventory.Views;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.ViewModels
{
    class LoginInstructionsCameraViewModel : ViewModelBase
    {
        public AsyncCommand ContinueCommand { get; }
        public AsyncCommand<SimpleButton> OnPageAppearingCommand { get; }
        public AsyncCommand<SimpleButton> SwitchScanOptionButtonOnClickCommand { get; set; }

        public LoginInstructionsCameraViewModel()
        {
            ContinueCommand = new AsyncCommand(Continue);
            SwitchScanOptionButtonOnClickCommand = new AsyncCommand<SimpleButton>(SwitchScanOptionButtonOnClick);
            OnPageAppearingCommand = new AsyncCommand<SimpleButton>(OnPageAppearing);
        }

        public async Task OnPageAppearing(SimpleButton button)
        {
            // Fixed 3000 ms pause; until it ends, the button keeps whatever icon it had and the
            // scanner is not switched.
            await Task.Delay(3000);
            
            var scanner = DependencyService.Get<IScannerManagementService>();
            
            scanner.SetCamera();

            button.Icon = ImageSource.FromFile("camera.xml");

            Debug.WriteString($"[winlss] WelcomeViewModel.cs OnPageAppearing DownloadFile");
        }

        public Task SwitchScanOptionButtonOnClick(SimpleButton button)
        {
            // The setting is toggled, and the scanner and icon follow the new value.
            ApplicationSettings.IsCameraUsedForScanning = !ApplicationSettings.IsCameraUsedForScanning;

            var scanner = DependencyService.Get<IScannerManagementService>();

            // Example: a setting of false becomes true, so SetCamera runs and the camera icon is
            // shown; the next click goes back to SetScanner and the scanner icon.
            if (ApplicationSettings.IsCameraUsedForScanning)
            {
                scanner.SetCamera();
                button.Icon = ImageSource.FromFile("camera.xml");
            }
            else
            {
                scanner.SetScanner();
                button.Icon = ImageSource.FromFile("scanner.xml");
            }

            return Task.CompletedTask;
        }

        public Task Continue()
        {
            NavigationHelper.GoToPage("LoginCameraPage", true);
            return Task.CompletedTask;
        }
    }
}
