/*
 * Drives the standard lot-and-expiry inventory in the running app. Searching or scanning opens a
 * stock row's detail page, where a count is built up and then sent to the in-process server store.
 * Each test starts its own app, logs in with the standard code and opens Inventúra. It then checks
 * both the rendered screen text and the server's open count read through OpenCount. The flows
 * cover typed search, a refused save, an unknown lot in a DataMatrix code, camera codes, and
 * scanning another product while a detail page is open.
 */
using System.Linq;
using Xunit;

namespace MiveRex.WinLssInventory.Tests
{
    /// <summary>The standard inventory (lot and expiry), after a login whose code has checkLotExpiration true.</summary>
    [Collection("App")]
    public class StandardInventoryTests
    {
        /// <summary>
        /// The trailing PA2405 is the lot the detail page shows as its label; the unknown-lot test
        /// keeps the same prefix and swaps only that tail for XX9999.
        /// </summary>
        const string ParalenPA2405 = "01085947392000121727022810PA2405";

        /// <summary>
        /// Finds the device of the one logged-in session and reads its open count. Single throws
        /// unless exactly one session exists. The tests read a null result as "nothing saved yet".
        /// </summary>
        static WinLssServer.Dosage OpenCount(RunningApp app) => app.Server.Store.OpenDosage(app.Server.Store.Sessions.Values.Single().DeviceId);

        [Fact]
        public void TypedSearchOpensTheLotAndItsCountIsSavedToTheServer()
        {
            using var app = RunningApp.Start();
            // The row goes to the detail page as JSON in the route's query.
            app.Server.Store.Products[0].Producer = "Zentiva & Co";
            app.Login(RunningApp.StandardLogin);
            Assert.Contains("page: StandardInventorySearchPage", app.Run("tap Inventúra"));

            Assert.Contains("row: Paralen 500 mg", app.Run("type entry1 Para"));
            string list = app.Run("tap Paralen 500 mg");
            // One entry per lot with expiry, sale price and current count; button 4 belongs to the
            // 02/27 lot, which lists 8 before counting.
            Assert.Contains("05/26 | Predaj | 2.79€ | Počet | 12 | (button 3) | Expirácia | 02/27 | Predaj | 2.79€ | Počet | 8 | (button 4)", list);

            string detail = app.Run("tap button 4");
            Assert.Contains("page: StandardInventoryItemDetailPage", detail);
            Assert.Contains("label: PA2405", detail);
            Assert.Contains("entry: [borderEntry1] 1", detail);
            // On the detail page button 4 adds one to the count, here from 1 to 2, without saving.
            Assert.Contains("entry: [borderEntry1] 2", app.Run("tap button 4"));

            // Button 5 saves and returns to the search. The server line holds the entered 2 for
            // stock row 1002, not the listed 8, and the lot gets a check mark.
            string back = app.Run("tap button 5");
            Assert.Contains("page: StandardInventorySearchPage", back);
            // Carriage returns are dropped so the label followed by a newline matches whatever
            // line ending the screen text uses.
            Assert.Contains("label: 1\n", back.Replace("\r", ""));
            Assert.Contains("Počet | 8 | √ | (button 4)", back);
            var line = Assert.Single(OpenCount(app).Items);
            Assert.Equal(1002, line.Row.StockId);
            Assert.Equal(2m, line.InStock);
        }

        [Fact]
        public void ARefusedSaveAlertsAndStaysAndANonWholeCountLeavesOnBackUnsaved()
        {
            using var app = RunningApp.Start();
            app.Login(RunningApp.StandardLogin);
            app.Run("tap Inventúra");
            app.Run("scan DATAMATRIX " + ParalenPA2405);
            // The row is removed after the detail page opened, so the page holds a lot the server
            // no longer has and the save is refused.
            lock (app.Server.Store)
            {
                app.Server.Store.Products[0].Stock.RemoveAll(row => row.StockId == 1002);
            }

            Assert.Contains("alert: Upozornenie | Nastala chyba HTTP protokolu [ok]", app.Run("tap button 5"));
            // Answering the HTTP error alert leaves the detail page open rather than returning to
            // the search.
            Assert.Contains("page: StandardInventoryItemDetailPage", app.Run("answer ok"));

            // 2,5 is not a whole count, so leaving with back discards it and the device still has
            // no open count.
            app.Run("type borderEntry1 2,5");
            Assert.Contains("page: StandardInventorySearchPage", app.Run("back"));
            Assert.Null(OpenCount(app));
        }

        [Fact]
        public void DataMatrixWithAnUnknownLotAlertsAndFallsBackToTheGtin()
        {
            using var app = RunningApp.Start();
            app.Login(RunningApp.StandardLogin);
            app.Run("tap Inventúra");

            // The double space after "alert:" is an empty alert title.
            Assert.Contains("alert:  | Položka s daným kódom, číslom šarže a dátumom expirácie nebola nanájdená [Ok]",
                app.Run("scan DATAMATRIX 01085947392000121727022810XX9999"));
            // After the alert the search lists every lot of the product, both expiries included;
            // the correct lot still goes straight to its detail.
            string list = app.Run("answer Ok");
            Assert.Contains("row: Paralen 500 mg", list);
            Assert.Contains("Expirácia | 05/26", list);
            Assert.Contains("Expirácia | 02/27", list);

            Assert.Contains("label: PA2405", app.Run("scan DATAMATRIX " + ParalenPA2405));
        }

        [Fact]
        public void CameraCodesComeBackToTheSearchUnsupportedAndUnknownCodesAlert()
        {
            // Without the reader service, login is a camera scan of the QR code and inventory
            // codes arrive through CameraItemScanPage.
            using var app = RunningApp.Start(noEmdk: true);
            app.Run("tap buttonLoginInit");
            app.Run("scan QR_CODE " + RunningApp.StandardLogin);
            app.Run("tap Inventúra");

            Assert.Contains("page: CameraItemScanPage", app.Run("tap goToCameraScanPageButton"));
            // Each alert sends the app back to the search, so the camera page is reopened before
            // every further code.
            Assert.Contains("alert: Upozornenie | Formát QR kódu nie je podporovaný [ok]", app.Run("scan QR_CODE hello"));
            app.Run("answer ok");
            app.Run("tap goToCameraScanPageButton");
            Assert.Contains("alert: Upozornenie | Neznámy kód [ok]", app.Run("scan EAN_13 8590000000000"));
            app.Run("answer ok");
            app.Run("tap goToCameraScanPageButton");
            // A known EAN-13 opens that product's detail directly, skipping the list.
            string detail = app.Run("scan EAN_13 8588002123450");
            Assert.Contains("page: StandardInventoryItemDetailPage", detail);
            Assert.Contains("label: Acylpyrín", detail);
        }

        [Fact]
        public void OnTheDetailTheSameProductAddsOneAndAnotherSavesTheCount()
        {
            using var app = RunningApp.Start();
            app.Login(RunningApp.StandardLogin);
            app.Run("tap Inventúra");

            Assert.Contains("entry: [borderEntry1] 1", app.Run("scan DATAMATRIX " + ParalenPA2405));
            // Scanning the same lot again on its own detail page adds one and still saves nothing.
            Assert.Contains("entry: [borderEntry1] 2", app.Run("scan DATAMATRIX " + ParalenPA2405));
            Assert.Null(OpenCount(app));

            // A different product's code first saves the open count (2 for row 1002), then opens
            // the new product at count 1.
            string other = app.Run("scan EAN13 8588002123450");
            Assert.Contains("label: Acylpyrín", other);
            Assert.Contains("entry: [borderEntry1] 1", other);
            var line = Assert.Single(OpenCount(app).Items);
            Assert.Equal(1002, line.Row.StockId);
            Assert.Equal(2m, line.InStock);
        }
    }
}
