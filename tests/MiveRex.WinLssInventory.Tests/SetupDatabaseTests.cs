/*
 * Checks SetupDatabase, each time in a new folder chosen through XDG_DATA_HOME before the store is
 * built. Initialize creates the file, seeds defaults only into an empty table and raises
 * Initialized. A second store on the same folder keeps changed values. SaveItem returns 0 on
 * insert and the row id on update.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Setup;
using Xunit;

namespace MiveRex.WinLssInventory.Tests
{
    [Collection("App")]
    public class SetupDatabaseTests
    {
        static SetupDatabase NewStoreIn(string folder)
        {
            // The database file lands in this folder, as checked below, so the variable is set
            // before the constructor runs.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            return new SetupDatabase();
        }

        [Fact]
        public async Task InitializeSeedsOnlyAnEmptyTableAndRaisesInitialized()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            var store = NewStoreIn(folder);
            int raised = 0;
            store.Initialized += (s, e) => raised++;

            Assert.True(await store.Initialize());
            int seeded = (await store.GetItems()).Count;
            Assert.True(seeded > 0);
            Assert.Equal("Zebra", (await store.GetItem(SetupVariables.Scanner)).Value);
            Assert.True(File.Exists(Path.Combine(folder, SetupDatabase.DbFilename)));

            var language = await store.GetItem(SetupVariables.Language);
            language.Value = "en";
            await store.SaveItem(language);
            // A second store on the same file must not seed again: the count stays and en
            // survives.
            Assert.True(await NewStoreIn(folder).Initialize());

            Assert.Equal(seeded, (await store.GetItems()).Count);
            Assert.Equal("en", (await store.GetItem(SetupVariables.Language)).Value);
            // Only the first store's handler was attached, and it fired once.
            Assert.Equal(1, raised);
        }

        [Fact]
        public async Task SaveItemInsertsThenUpdatesById()
        {
            var store = NewStoreIn(Directory.CreateTempSubdirectory().FullName);
            await store.Initialize();

            var item = new SetupItem { Name = "WinLssDeviceId", Value = "7", DataType = "System.String" };
            // An insert returns 0 while the stored row gets a nonzero id; an update then returns
            // that id.
            Assert.Equal(0, await store.SaveItem(item));
            var stored = await store.GetItem("WinLssDeviceId");
            Assert.NotEqual(0, stored.Id);

            stored.Value = "8";
            Assert.Equal(stored.Id, await store.SaveItem(stored));
            Assert.Equal("8", (await store.GetItem(stored.Id)).Value);
            Assert.Single(await store.GetItems("WinLssDeviceId"));
        }
    }
}
