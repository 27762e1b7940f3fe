/*
 * Exercises the system management pages reached from the main menu. Application settings
 * checkboxes are written to SetupDatabase and read back at the next start. Device management lists
 * devices with open counts and can take another device's count over to this one. OpenPage logs in
 * with a given QR code, opens Správa systému, taps the named button and returns that page's screen
 * text. Store writes made by the tests are done under a lock on the store.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Setup;
using WinLSS.Helpers;
using WinLssServer;
using Xunit;

namespace MiveRex.WinLssInventory.Tests
{
    /// <summary>The settings and devices pages of the main menu's system management.</summary>
    [Collection("App")]
    public class SystemManagementTests
    {
        /// <summary>
        /// Maps the app's current session token to the device id the server holds for it, to read
        /// this device's open count.
        /// </summary>
        static string OwnDevice(RunningApp app) => app.Server.Store.Authenticate(AppSession.Instance.Token).DeviceId;

        static string OpenPage(RunningApp app, string button, string qrCode = RunningApp.StandardLogin)
        {
            app.Login(qrCode);
            app.Run("tap Správa systému");
            return app.Run("tap " + button);
        }

        [Fact]
        public async Task HideZeroStockToggledIsSavedOnBackAndReadBackAtTheNextStart()
        {
            using var app = RunningApp.Start();
            Assert.Contains("checkbox: [ ] (checkbox 1)", OpenPage(app, "Nastavenia aplikácie"));
            // Checkbox 1 hides zero-stock items and checkbox 5 turns off the scan sound;
            // ApplicationSettings changes on the tap, while the database row is checked only after
            // button 1 returns to the menu.
            Assert.Contains("checkbox: [x] (checkbox 1)", app.Run("tap checkbox 1"));
            Assert.True(ApplicationSettings.IsHideZeroQuantitytItemsActive);
            Assert.Contains("checkbox: [x] (checkbox 5)", app.Run("tap checkbox 5"));
            Assert.True(ApplicationSettings.IsSoundOnScanInactive);
            Assert.Contains("page: MainMenuPage", app.Run("tap button 1"));
            Assert.Equal("True", (await SetupDatabase.Current.GetItem("IsHideZeroQuantitytItemsActive")).Value);

            // Restart re-reads both flags from the database, and the page shows the stored state.
            app.Restart();
            Assert.True(ApplicationSettings.IsHideZeroQuantitytItemsActive);
            Assert.True(ApplicationSettings.IsSoundOnScanInactive);
            Assert.Contains("checkbox: [x] (checkbox 1)", OpenPage(app, "Nastavenia aplikácie"));
        }

        [Fact]
        public void HideCountOfAllItemsForcedByTheLoginCodeIsCheckedAndDisabled()
        {
            using var app = RunningApp.Start();
            // Adding hideItemsCount true to the login JSON forces checkbox 4 on and disables it.
            string page = OpenPage(app, "Nastavenia aplikácie", RunningApp.StandardLogin.Replace("}", ",\"hideItemsCount\":true}"));
            Assert.Contains("checkbox: [x] (checkbox 4) (disabled)", page);
        }

        [Fact]
        public void AnotherDevicesOpenCountIsListedOnceAndTakenOverToThisDevice()
        {
            using var app = RunningApp.Start();
            // data.json gives DEV-0001 (Zebra TC21 sklad) an open count of stock rows 1003 and 1005.
            var store = app.Server.Store;
            lock (store)
            {
                // A second device gets its own open count, so the list must show two devices, each
                // once.
                store.SaveCounts("DEV-0002", new[] { new CountLine { StockId = 1006, InStock = 11 } });
            }
            OpenPage(app, "Spravovať zariadenia");
            app.Run("pause");
            // Pause then resume reloads the list. Each regex must match exactly once; the leading
            // number is the device's count of open lines, 2 for the Zebra and 1 for the Honeywell.
            string list = app.Run("resume");
            Assert.Single(Regex.Matches(list, @"row: 2 \| Zebra TC21 sklad \|"));
            Assert.Single(Regex.Matches(list, @"row: 1 \| Honeywell EDA51 výdaj \|"));

            Assert.Contains("Chcete použiť nastavenia zo zariadenia 'Zebra TC21 sklad' na toto zariadenie?", app.Run("tap Získať údaje"));
            // After Áno the count moves: the source device has none, and this device holds the
            // same two stock rows.
            Assert.Contains("Data zo zariadenia Zebra TC21 sklad uspesne prevzate. Počet poloziek 2", app.Run("answer Áno"));
            Assert.Null(store.OpenDosage("DEV-0001"));
            Assert.Equal(new[] { 1003, 1005 }, store.OpenDosage(OwnDevice(app)).Items.Select(i => i.Row.StockId).OrderBy(id => id));
        }

        [Fact]
        public void NoOrAnOwnOpenCountLeavesTheOtherDevicesCountWhereItIs()
        {
            using var app = RunningApp.Start();
            var store = app.Server.Store;
            OpenPage(app, "Spravovať zariadenia");
            app.Run("tap Získať údaje");
            // Answering Nie leaves DEV-0001's open count in place.
            app.Run("answer Nie");
            Assert.NotNull(store.OpenDosage("DEV-0001"));

            lock (store)
            {
                // Once this device has its own open count, taking another over fails with an error
                // alert, and both counts keep their lines.
                store.SaveCounts(OwnDevice(app), new[] { new CountLine { StockId = 1001, InStock = 3 } });
            }
            app.Run("pause");
            app.Run("resume");
            Assert.Contains("alert: Chyba |", app.Run("tap Získať údaje"));
            app.Run("answer ok");
            Assert.Equal(2, store.OpenDosage("DEV-0001").Items.Count);
            Assert.Single(store.OpenDosage(OwnDevice(app)).Items);
        }
    }
}
