/*
 * Covers the review of the open count from the standard search. OwnDevice finds this app's device
 * through the session token the app holds, and OpenCount reads that device's open dosage.
 * OpenReviewOfServerCount writes two lines straight into the server, so the app must load them
 * from there. Sending asks two questions: Áno at both closes the count into the server's stock,
 * and Nie at either keeps it open.
 */
using System.Linq;
using WinLSS.Helpers;
using WinLssServer;
using Xunit;

namespace MiveRex.WinLssInventory.Tests
{
    /// <summary>The review of the open count (ReviewDosagePage and its item detail), from the standard search's list button.</summary>
    [Collection("App")]
    public class ReviewTests
    {
        static string OwnDevice(RunningApp app) => app.Server.Store.Authenticate(AppSession.Instance.Token).DeviceId;

        static Dosage OpenCount(RunningApp app) => app.Server.Store.OpenDosage(OwnDevice(app));

        /// <summary>Logs in, gives this device an open count of Paralen PA2301 (7) and Ibalgin Rapid (4) and opens the review.</summary>
        static string OpenReviewOfServerCount(RunningApp app)
        {
            app.Login(RunningApp.StandardLogin);
            lock (app.Server.Store)
            {
                app.Server.Store.SaveCounts(OwnDevice(app), new[] { new CountLine { StockId = 1001, InStock = 7 }, new CountLine { StockId = 1005, InStock = 4 } });
            }
            app.Run("tap Inventúra");
            return app.Run("tap Materiál bol už zaevidovaný");
        }

        [Fact]
        public void CountedRowsAreReviewedEditedAndClosedIntoTheServerStock()
        {
            using var app = RunningApp.Start();
            app.Server.Store.Products[0].Producer = "Zentiva & Co";
            app.Login(RunningApp.StandardLogin);
            app.Run("tap Inventúra");
            // For each product: search, pick its row button, type the count and leave with button
            // 5, which saves it.
            foreach (var (search, row, count) in new[] { ("Para", "button 3", "7"), ("Ibal", "button 5", "4") })
            {
                app.Run("type entry1 " + search);
                app.Run("enter entry1");
                app.Run("tap " + row);
                app.Run("type borderEntry1 " + count);
                app.Run("tap button 5");
            }

            string review = app.Run("tap Materiál bol už zaevidovaný");
            Assert.Contains("page: ReviewDosagePage", review);
            // Row fields: name, code, package, lot, expiry, price in € and the counted quantity.
            Assert.Contains("row: Paralen 500 mg | 56214PAR500 | tbl 24x500 mg | PA2301 | 05/26 | 2.79€  | 7", review);
            Assert.Contains("row: Ibalgin Rapid 400 mg | 33190IBR400 | cps mol 24x400 mg | IR2402 | 01/27 | 5.89€  | 4", review);

            string detail = app.Run("tap Paralen 500 mg");
            Assert.Contains("page: ReviewDosageItemDetailPage", detail);
            Assert.Contains("label: PA2301", detail);
            Assert.Contains("entry: [entry 1] 7", detail);
            app.Run("tap button 4");
            app.Run("tap button 4");
            // Two taps on button 4 and one on button 3 take 7 to 9 and back to 8, so button 3
            // takes one away.
            Assert.Contains("entry: [entry 1] 8", app.Run("tap button 3"));
            // Leaving with button 5 saves 8, shown both in the review row and in the server's open
            // count.
            Assert.Contains("2.79€  | 8", app.Run("tap button 5"));
            Assert.Equal(8m, OpenCount(app).Items.Single(i => i.Row.StockId == 1001).InStock);

            Assert.Contains("Prajete si odoslať údaje o inventúre do MCP?", app.Run("tap Odoslať"));
            app.Run("answer Áno");
            // The second Áno answers the second question; only then is the count closed.
            string search2 = app.Run("answer Áno");
            Assert.Contains("page: StandardInventorySearchPage", search2);
            Assert.Contains("label: 0\n", search2.Replace("\r", ""));
            Assert.Null(OpenCount(app));
            // Stock 1001 held 12 before, so closing sets it to the counted 8 rather than adding to
            // it.
            Assert.Equal(8m, app.Server.Store.FindStock(1001).Quantity);
            Assert.Equal(4m, app.Server.Store.FindStock(1005).Quantity);
        }

        [Fact]
        public void FilterShowsMatchingRowsAndClearingAfterAnEditShowsTheServersNewList()
        {
            using var app = RunningApp.Start();
            OpenReviewOfServerCount(app);

            app.Run("tap button 3");
            // Časť filters the rows by name; an empty filter shows all again.
            string filtered = app.Run("type Časť Ib");
            Assert.Contains("row: Ibalgin Rapid 400 mg", filtered);
            Assert.DoesNotContain("row: Paralen 500 mg", filtered);
            string all = app.Run("type Časť");
            Assert.Contains("row: Paralen 500 mg", all);
            Assert.Contains("row: Ibalgin Rapid 400 mg", all);

            // Typing and Return saves; the reloaded list, filtered and cleared again, keeps the new count.
            app.Run("tap Paralen 500 mg");
            // Here the count is typed rather than stepped, and Return saves it: 7 becomes 5.
            app.Run("type entry 1 5");
            Assert.Contains("2.79€  | 5", app.Run("enter entry 1"));
            Assert.Equal(5m, OpenCount(app).Items.Single(i => i.Row.StockId == 1001).InStock);
            app.Run("tap button 3");
            app.Run("type Časť Ib");
            // The list was reloaded after the save; filtering and clearing must still show 5, not
            // 7.
            Assert.Contains("2.79€  | 5", app.Run("type Časť"));
        }

        [Fact]
        public void NoAtEitherQuestionLeavesTheCountOpenAndBackReturnsToTheSearch()
        {
            using var app = RunningApp.Start();
            OpenReviewOfServerCount(app);

            app.Run("tap Odoslať");
            Assert.Contains("page: ReviewDosagePage", app.Run("answer Nie"));
            app.Run("tap Odoslať");
            Assert.Contains("Niektoré položky tu ostanú.", app.Run("answer Áno"));
            // Nie at the second question also keeps both lines open and leaves stock 1001 at 12.
            Assert.Contains("page: ReviewDosagePage", app.Run("answer Nie"));
            Assert.Equal(2, OpenCount(app).Items.Count);
            Assert.Equal(12m, app.Server.Store.FindStock(1001).Quantity);

            Assert.Contains("page: StandardInventorySearchPage", app.Run("back"));
        }
    }
}
