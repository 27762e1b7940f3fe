/*
 * Checks what a fresh start of the Android head sets up. This covers the first page, chosen by
 * whether the reader service exists, the seeded settings, the scanner implementation, and the
 * platform services registered with DependencyService. The language case saves a setting and
 * restarts the same app to show the stored value is applied at startup.
 */
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Droid;
using MiveRex.WinLssInventory.Droid.Scanners;
using MiveRex.WinLssInventory.Interfaces;
using MiveRex.WinLssInventory.Services;
using MiveRex.WinLssInventory.Setup;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xunit;

namespace MiveRex.WinLssInventory.Tests
{
    [Collection("App")]
    public class StartTests
    {
        [Fact]
        public async Task FreshStartShowsTheScannerLoginWithSeededSettingsAndAnEnabledReader()
        {
            using var app = RunningApp.Start();

            Assert.Contains("page: LoginScannerPage", app.FirstScreen);
            Assert.Contains("QR Kód bude nasnímaný automaticky.", app.FirstScreen);
            // Seeded settings are read straight from SetupDatabase, where values are strings, so a
            // false flag reads as "False".
            Assert.Equal("Zebra", (await SetupDatabase.Current.GetItem(SetupVariables.Scanner)).Value);
            Assert.Equal("False", (await SetupDatabase.Current.GetItem("IsHideZeroQuantitytItemsActive")).Value);
            var zebra = Assert.IsType<ZebraScanner>(MainActivity.Scanner);
            // The reader state is read inside OnMainThread, the thread the app's UI code runs on.
            Assert.True(app.Device.OnMainThread(() => zebra.IsReaderOpened));

            // Back on the scanner login page keeps the app on that page.
            Assert.Contains("page: LoginScannerPage", app.Run("back"));

            var language = await SetupDatabase.Current.GetItem(SetupVariables.Language);
            language.Value = "en";
            await SetupDatabase.Current.SaveItem(language);
            // Restart keeps the database, so the saved "en" becomes the current culture.
            app.Restart();
            Assert.Equal("en", LocalizationResourceManager.Current.CurrentCulture.Name);
        }

        [Fact]
        public void WithoutTheReaderServiceTheCameraInstructionsShow()
        {
            using var app = RunningApp.Start(noEmdk: true);

            Assert.Contains("page: LoginInstructionsCameraPage", app.FirstScreen);
            Assert.IsType<CameraScanner>(MainActivity.Scanner);
        }

        [Fact]
        public void PlatformServicesResolveToTheAndroidHead()
        {
            using var app = RunningApp.Start();

            // Only the device-name service is checked for its concrete type; the others are
            // checked only for being registered.
            app.Device.OnMainThread(() =>
            {
                Assert.IsType<Melralin.Atom.Droid.Native.DeviceName>(DependencyService.Get<IDeviceName>());
                Assert.NotNull(DependencyService.Get<IDisplayRotationService>());
                Assert.NotNull(DependencyService.Get<IKeyboardHelper>());
                Assert.NotNull(DependencyService.Get<IScannerManagementService>());
                Assert.NotNull(DependencyService.Get<IUpdate>());
                Assert.NotNull(DependencyService.Get<IFileHelper>());
                Assert.NotNull(DependencyService.Get<IMessage>());
            });
        }
    }
}
