/*
 * Drives the quick inventory from search to item detail and checks what reaches this device's open
 * count on the server. OpenCount is null until a line is saved. A line is saved when the detail is
 * left with button 5 or a different product is scanned. Scanning the product already shown only
 * adds one. Unknown or unsupported codes give alerts and leave the list empty.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace MiveRex.WinLssInventory.Tests
{
    /// <summary>The quick inventory, after a login whose code has checkLotExpiration false.</summary>
    [Collection("App")]
    public class QuickInventoryTests
    {
        /// <summary>
        /// Single throws unless exactly one session exists, so this runs after one login.
        /// </summary>
        static WinLssServer.Dosage OpenCount(RunningApp app) => app.Server.Store.OpenDosage(app.Server.Store.Sessions.Values.Single().DeviceId);

        static void OpenTheSearch(RunningApp app)
        {
            app.Login(RunningApp.QuickLogin);
            // The login may still be on its way to the menu when the device first settles.
            Assert.Contains("page: MainMenuPage", app.Run("wait 1"));
            Assert.Contains("page: QuickInventorySearchPage", app.Run("tap Inventúra"));
        }

        [Fact]
        public void TypedSearchOpensTheProductAndItsCountIsSavedToTheServer()
        {
            using var app = RunningApp.Start();
            // A producer name containing & must not break the search or the detail that follow.
            app.Server.Store.Products[0].Producer = "Zentiva & Co";
            OpenTheSearch(app);

            Assert.Contains("row: Paralen 500 mg", app.Run("type entry1 Para"));
            string detail = app.Run("tap Paralen 500 mg");
            Assert.Contains("page: QuickInventoryItemDetailPage", detail);
            // The lot that expires first, PA2301 (05/26), stands for the card in its warehouse.
            Assert.Contains("label: PA2301", detail);
            Assert.Contains("label: 20 ks / Sklad č. 1", detail);
            Assert.Contains("entry: [entry 1] 1", detail);
            // button 4 adds one to the entry, 1 to 2.
            Assert.Contains("entry: [entry 1] 2", app.Run("tap button 4"));

            string back = app.Run("tap button 5");
            Assert.Contains("page: QuickInventorySearchPage", back);
            // After the first saved line the search shows 1; dropping \r lets the check work with
            // either line ending.
            Assert.Contains("label: 1\n", back.Replace("\r", ""));
            var line = Assert.Single(OpenCount(app).Items);
            // The saved line is stock 1001 with the 2 pieces shown when leaving.
            Assert.Equal(1001, line.Row.StockId);
            Assert.Equal(2m, line.InStock);
            Assert.Contains("page: ReviewDosagePage", app.Run("tap Materiál bol už zaevidovaný"));
        }

        [Fact]
        public void OnTheDetailTheSameProductAddsOneAndAnotherSavesTheCountAndOpens()
        {
            using var app = RunningApp.Start();
            OpenTheSearch(app);
            app.Run("type entry1 Ibalgin");
            string list = app.Run("enter entry1");
            Assert.Contains("row: Ibalgin 400 | tbl flm 30x400 mg | 33187IBA400 | 5 ks | Do min.: č. 2", list);
            Assert.Contains("row: Ibalgin Rapid 400 mg", list);
            Assert.Contains("label: 5 ks / Sklad č. 2", app.Run("tap 5 ks"));

            string same = app.Run("scan EAN13 8594739201019");
            Assert.Contains("page: QuickInventoryItemDetailPage", same);
            Assert.Contains("entry: [entry 1] 2", same);
            // Scanning the open product only raises its count to 2 and saves nothing yet.
            Assert.Null(OpenCount(app));

            string other = app.Run("scan EAN13 8594739200012");
            Assert.Contains("label: Paralen 500 mg", other);
            Assert.Contains("entry: [entry 1] 1", other);
            var line = Assert.Single(OpenCount(app).Items);
            // Scanning another product first saves the open one, stock 1004 at 2, then opens
            // Paralen at 1.
            Assert.Equal((1004, 2m), (line.Row.StockId, line.InStock));

            Assert.Contains("alert: Pre tuto položku neboli zmazané stopy.", app.Run("tap button 1"));
            // Answering Nie returns to the search without adding a second line.
            Assert.Contains("page: QuickInventorySearchPage", app.Run("answer Nie"));
            Assert.Single(OpenCount(app).Items);
        }

        [Fact]
        public void UnknownAndUnsupportedCodesAlertAndLeaveTheListEmpty()
        {
            using var app = RunningApp.Start();
            OpenTheSearch(app);
            app.Run("type entry1 Ibalgin");
            Assert.Contains("row: Ibalgin Rapid 400 mg |", app.Run("enter entry1"));

            Assert.Contains("alert: Upozornenie | Neznámy kód [ok]", app.Run("scan EAN13 1234567890128"));
            Assert.DoesNotContain("row:", app.Run("answer ok"));

            Assert.Contains("alert: Upozornenie | Formát QR kódu nie je podporovaný [ok]", app.Run("scan QRCODE xyz"));
            app.Run("answer ok");
            // The spinner is the view model's; the screen does not print it.
            object search = app.Device.OnMainThread(() => Shell.Current.CurrentPage.BindingContext);
            // After both alerts the spinner must be hidden and nothing saved.
            Assert.False((bool)search.GetType().GetProperty("StackLayoutSpinningIconVisibility").GetValue(search));
            Assert.Null(OpenCount(app));
        }
    }
}
