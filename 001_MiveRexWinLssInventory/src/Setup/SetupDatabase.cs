/*
 * Keeps application settings as SetupItem rows in a local SQLite file and hands out one shared
 * instance through Current. The constructor opens an async connection to that file. Initialize
 * should run before the other methods rely on the table: it creates the SetupItem table, seeds
 * default rows when the table is empty and then raises Initialized. Reads go by visibility, name
 * pattern, page, Id or exact name, and GetValue converts a row's stored string to the caller's
 * type. SaveItem chooses update or insert from the item's Id, and DeleteItem removes a row.
 */
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace MiveRex.WinLssInventory.Setup
{
    public class SetupDatabase
    {
        /// <summary>
        /// Backing store for Current; it is created on the first read of Current and reused after
        /// that.
        /// </summary>
        static SetupDatabase current;
        public const string DbFilename = "Diamant.sdb";
        /// <summary>
        /// ReadWrite with Create opens the file, or creates it when it is absent; SharedCache lets
        /// connections in the process share one SQLite cache.
        /// </summary>
        public const SQLiteOpenFlags DbConnectionFlags = SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache;
        public static string DataPath
        {
            get
            {
                // Full path of the database file inside the user's local application data folder.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DbFilename);
            }
        }

        public static SetupDatabase Current
        {
            get
            {
                if (SetupDatabase.current == null)
                {
                    SetupDatabase.current = new SetupDatabase();
                }
                return SetupDatabase.current;
            }
        }
        /// <summary>
        /// Every query in this class goes through this one connection, which the constructor opens.
        /// </summary>
        public SQLiteAsyncConnection connection;
        /// <summary>
        /// Raised at the end of an Initialize call that threw nothing; an exception there skips it.
        /// </summary>
        public event EventHandler Initialized;

        public SetupDatabase()
        {
            connection = new SQLiteAsyncConnection(DataPath, DbConnectionFlags);
        }

        #region InitializeDataBase
        /// <summary>
        /// Returns true once the table exists, seeded if it was empty. Any exception is swallowed
        /// and turns into false, so callers must check the result.
        /// </summary>
        public async Task<bool> Initialize()
        {
            try
            {
                if (connection != null)
                {
                    // CreateTableAsync builds the table from SetupItem's attributes only if it
                    // does not exist yet, so running Initialize again leaves the schema alone.
                    await connection.CreateTableAsync<SetupItem>();

                    // Seeding runs only on an empty table; once any row exists, no seed row is
                    // added back, even if some names are absent.
                    if (await connection.Table<SetupItem>().CountAsync() == 0)
                        {
                        // setup basic data if missing
                        List<SetupItem> seed = new List<SetupItem>()
                        {
                            new SetupItem() { Name = SetupVariables.Server, Value = "http://192.168.0.106:8078", DataType = "System.String", Description = "IP Adresa servera", Visibility = (int)SetupVisibility.Public },
                            new SetupItem() { Name = SetupVariables.DeviceName, Value = "Device 1", DataType = "System.String", Description = "Názov zariadenia", Visibility = (int)SetupVisibility.Private },
                            new SetupItem() { Name = SetupVariables.Language, Value = "sk", DataType = "System.String", Description = "Jazyk", List = "sk;en", Visibility = (int)SetupVisibility.Public },
                            new SetupItem() { Name = SetupVariables.Scanner, Value = "Zebra", DataType = "System.String", Description = "Ovládač skenera", List = "Camera;Honeywell;Zebra", Visibility = (int)SetupVisibility.Public },
                            new SetupItem() { Name = SetupVariables.UserPin, Value = "0000", DataType = "System.String", Description = "Používateľský PIN", Visibility = (int)SetupVisibility.Private },
                            new SetupItem() { Name = SetupVariables.PageSize, Value = "45", DataType = "System.Int32", Description = "Veľkosť stránky", Visibility = (int)SetupVisibility.Public },
                            new SetupItem() { Name = SetupVariables.PageSize, Value = "test device", DataType = "System.String", Description = "win lss device id", Visibility = (int)SetupVisibility.Public }
                        };

                        // save setup items
                        await connection.InsertAllAsync(seed);
                    }
                }

                if (Initialized != null)
                {
                    Initialized.Invoke(this, EventArgs.Empty);
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        #endregion

        #region Setup List

        /// <summary>
        /// List of setup items for setup page / based on visiblity.
        /// </summary>
        /// <param name="visibility"></param>
        /// <returns>List<SetupItem></returns>
        public async Task<List<SetupItem>> GetItems(SetupVisibility visibility = SetupVisibility.Undefined)
        {
            // Undefined is the default and means no filter, so every row is returned.
            if (visibility == SetupVisibility.Undefined)
            {
                return await connection.Table<SetupItem>().ToListAsync();
            }

            return await connection.QueryAsync<SetupItem>("SELECT * FROM [SetupItem] WHERE [Visibility] = ?", (int)visibility);
        }

        /// <summary>
        /// List of setup items whose name matches the given pattern.
        /// </summary>
        /// <param name="name"></param>
        /// <returns>List<SetupItem></returns>
        public async Task<List<SetupItem>> GetItems(string name)
        {
            // LIKE treats % and _ in name as wildcards, and SQLite compares ASCII letters
            // case-insensitively. So 'page%' matches PageSize, and a name with no wildcards acts
            // as a case-insensitive exact match.
            return await connection.QueryAsync<SetupItem>("SELECT * FROM [SetupItem] WHERE [Name] LIKE ?", name);
        }

        #endregion

        #region Paged Items

        /// <summary>
        /// Returns one page of rows together with the total row count. Pages are 1-based, a null
        /// page starts at the first row, and a null limit makes a single page holding every row.
        /// </summary>
        public async Task<PagedData<SetupItem[]>> GetItemsAsync(int? page, int? limit, string sort, string filter)
        {
            var data = new PagedData<SetupItem[]>();
            var query = connection.Table<SetupItem>();
            if (query != null)
            {
                data.TotalCount = await query.CountAsync();

                int max = limit ?? data.TotalCount;
                // Example: page 3 with limit 45 skips (3 - 1) * 45 = 90 rows and takes the next
                // 45; page 1 skips none.
                int skip = page.HasValue ? (page.Value - 1) * max : 0;

                data.Data = await query.Skip(skip).Take(max).ToArrayAsync();
            }

            return data;
        }

        #endregion

        #region Setup Item
        public Task<SetupItem> GetItem(int id)
        {
            return connection.Table<SetupItem>().Where(i => i.Id == id).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Get setup item by name, most use for system settings.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Task<SetupItem> GetItem(string name)
        {
            // Name equality here is exact, unlike the LIKE search in GetItems. It returns the
            // first matching row, or null when there is none.
            return connection.Table<SetupItem>().Where(i => i.Name == name).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Get value of setup item by name cast to return type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public async Task<T> GetValue<T>(string name)
        {
            // When no row has this name the result is default(T), such as 0 for int or null for
            // string. A stored value equal to that default looks the same.
            T result = default(T);
            SetupItem item = await GetItem(name);
            if (item != null)
            {
                result = item.GetValue<T>();
            }

            return result;
        }
        #endregion

        #region Data Access Methods
        /// <summary>
        /// An Id of 0 marks a new item, which is inserted; any other Id is updated. The result is
        /// the item's Id only when the update changed at least one row. An insert, or an update
        /// that matched no row, returns 0.
        /// </summary>
        public async Task<int> SaveItem(SetupItem item)
        {
            int id = 0;
            if (item.Id != 0)
            {
                if (await connection.UpdateAsync(item) > 0)
                {
                    id = item.Id;
                }
            }
            else
            {
                await connection.InsertAsync(item);
            }

            return id;
        }
        #endregion

        /// <summary>
        /// Resolves to the number of rows deleted; the row is matched by the item's primary key.
        /// </summary>
        public Task<int> DeleteItem(SetupItem item)
        {
            return connection.DeleteAsync(item);
        }

    }
}
