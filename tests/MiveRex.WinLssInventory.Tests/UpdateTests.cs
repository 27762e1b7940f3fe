/*
 * Checks the update prompt shown after login when the server's UpdateVersion is newer than the
 * app. Answering Áno downloads the package into the data directory, removes the older.apk placed
 * there, and starts the Android installer with a VIEW intent. Answering Nie downloads nothing, and
 * the prompt is not shown again within the same start.
 */
using System.IO;
using Xunit;

namespace MiveRex.WinLssInventory.Tests
{
    [Collection("App")]
    public class UpdateTests
    {
        const string Question = "Je dostupná aktualizácia verzie.";
        const string Package = "miverex.winlss.mobile.apk";

        [Fact]
        public void NewerVersionAnsweredYesDownloadsWithProgressAndStartsTheInstaller()
        {
            using var app = RunningApp.Start();
            app.Server.Store.UpdateVersion = "9.9";
            string old = Path.Combine(app.DataDirectory, "older.apk");
            File.WriteAllText(old, "old");

            Assert.Contains(Question, app.Login());
            Assert.Contains("prebieha stahovanie aplikacie", app.Run("answer Áno"));
            // DownloadProgress is read by reflection from the current page's binding context; 1.0
            // means the whole package has arrived.
            Assert.Equal(1.0, app.Device.OnMainThread(() =>
            {
                object model = app.Device.CurrentPage.BindingContext;
                return (double)model.GetType().GetProperty("DownloadProgress").GetValue(model);
            }));
            app.Run("wait 6");

            string apk = Path.Combine(app.DataDirectory, Package);
            Assert.Equal(app.Server.Store.UpdateBytes, File.ReadAllBytes(apk));
            Assert.False(File.Exists(old));
            // The installer is started by a VIEW intent on the saved file, with the APK MIME type.
            Assert.Contains(app.Device.Reports, r => r.StartsWith("started intent: android.intent.action.VIEW") && r.Contains(apk) && r.EndsWith("application/vnd.android.package-archive"));
        }

        [Fact]
        public void NoDownloadsNothingAndTheCheckRunsOncePerStartOnlyForANewerVersion()
        {
            using var app = RunningApp.Start();
            app.Server.Store.UpdateVersion = "9.9";

            Assert.Contains(Question, app.Login());
            Assert.DoesNotContain("alert:", app.Run("answer Nie"));
            // Logging out and back in within the same start does not ask again.
            app.Run("tap Odhlásiť");
            app.Run("answer Áno");
            Assert.DoesNotContain(Question, app.Login());
            Assert.False(File.Exists(Path.Combine(app.DataDirectory, Package)));
            Assert.DoesNotContain(app.Device.Reports, r => r.StartsWith("started intent"));

            // Version 1.0 is not newer, so after the restart login goes straight to the main menu
            // with no alert.
            app.Server.Store.UpdateVersion = "1.0";
            app.Restart();
            string menu = app.Login();
            Assert.Contains("page: MainMenuPage", menu);
            Assert.DoesNotContain("alert:", menu);
        }
    }
}
