/*
 * Drives login through the running app. A scanned QR code with JSON credentials opens the main
 * menu, and logout asks first. With noEmdk, login goes through the camera page, and logout returns
 * to the camera instructions. The device id saved in SetupDatabase is sent again, so the server
 * keeps one device across logins and restarts. A wrong barcode type or an unknown key each gives
 * an alert, and dismissing it returns to the scanner.
 */
using System.Linq;
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Setup;
using Xunit;

namespace MiveRex.WinLssInventory.Tests
{
    [Collection("App")]
    public class LoginTests
    {
        [Fact]
        public async Task ScanOfLoginCodeOpensMainMenuAndLogoutAsksBeforeReturningToLogin()
        {
            using var app = RunningApp.Start();

            string menu = app.Login();
            Assert.Contains("page: MainMenuPage", menu);
            Assert.Contains("label: Lekáreň Pri Radnici", menu);
            Assert.Contains("label: Mária Nováková", menu);
            // The id saved on the device must name the server's device record bound to operator 1,
            // the StandardLogin operator.
            var stored = await SetupDatabase.Current.GetItem("WinLssDeviceId");
            Assert.Equal(1, app.Server.Store.FindDevice(stored.Value).OperatorId);

            Assert.Contains("page: StandardInventorySearchPage", app.Run("tap Inventúra"));
            app.Run("back");
            Assert.Contains("[Áno] [Nie]", app.Run("tap Odhlásiť"));
            Assert.Contains("page: MainMenuPage", app.Run("answer Nie"));
            app.Run("tap Odhlásiť");
            Assert.Contains("page: LoginScannerPage", app.Run("answer Áno"));
        }

        [Fact]
        public void CameraLoginOpensQuickInventoryAndLogoutReturnsToCameraInstructions()
        {
            using var app = RunningApp.Start(noEmdk: true);

            Assert.Contains("page: LoginCameraPage", app.Run("tap buttonLoginInit"));
            // Here the code arrives with format QR_CODE, not QRCODE as in Login.
            Assert.Contains("label: Ján Kováč", app.Run("scan QR_CODE " + RunningApp.QuickLogin));
            Assert.Contains("page: QuickInventorySearchPage", app.Run("tap Inventúra"));
            app.Run("back");
            app.Run("tap Odhlásiť");
            Assert.Contains("page: LoginInstructionsCameraPage", app.Run("answer Áno"));
        }

        [Fact]
        public async Task DeviceIsRegisteredOnceAndItsIdSentWithLaterLoginsAndAfterRestart()
        {
            using var app = RunningApp.Start();
            int known = app.Server.Store.Devices.Count;

            app.Login();
            app.Run("tap Odhlásiť");
            app.Run("answer Áno");
            Assert.Contains("page: MainMenuPage", app.Login(RunningApp.QuickLogin));
            app.Restart();
            Assert.Contains("page: MainMenuPage", app.Login());

            // Three logins and a restart add exactly one device record, and one WinLssDeviceId row
            // is stored.
            Assert.Equal(known + 1, app.Server.Store.Devices.Count);
            var saved = Assert.Single(await SetupDatabase.Current.GetItems("WinLssDeviceId"));
            Assert.Equal(app.Server.Store.Devices.Last().Id, saved.Value);
        }

        [Fact]
        public void NonQrBarcodeAndUnknownKeyEachGiveTheirAlertThenANewScanIsTaken()
        {
            using var app = RunningApp.Start();

            string ean = app.Run("scan EAN13 8594739200012");
            Assert.Contains("alert: Chyba! | Nesprávny formát login qr kódu: EAN13", ean);
            Assert.Contains("page: LoginScannerPage", app.Run("answer ok"));

            string unknown = app.Login("{\"key\":\"nobody\",\"checkLotExpiration\":true,\"operatorName\":\"X\",\"lssOperatorId\":9}");
            // The alert title is empty, hence the two spaces after the colon.
            Assert.Contains("alert:  | Nesprávne prihlasovacie údaje [ok]", unknown);
            Assert.Contains("page: LoginScannerPage", app.Run("answer ok"));

            Assert.Contains("page: MainMenuPage", app.Login());
        }
    }
}
