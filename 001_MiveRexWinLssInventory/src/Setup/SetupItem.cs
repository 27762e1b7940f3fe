/*
 * A persisted settings row: GetValue converts the string Value on demand, and List holds the
 * allowed choices as one semicolon-separated string that ListItems splits.
 */
using System.Collections.Generic;
using System.Linq;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Models;
using SQLite;

namespace MiveRex.WinLssInventory.Setup
{
    public class SetupItem : IEntityBase
    {
        #region Entity Data

        /// <summary>
        /// Assigned by SQLite on insert; SetupDatabase.SaveItem treats 0 as not yet stored.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string DataType { get; set; }
        public string Description { get; set; }
        public int Visibility { get; set; }
        public string List { get; set; }

        #endregion

        #region Parsed Data
        /// <summary>
        /// For example, "Camera;Honeywell;Zebra" gives three entries; the result is null when List
        /// is null.
        /// </summary>
        public List<string> ListItems => List?.Split(';').ToList();
        #endregion

        /// <summary>
        /// Parse stored value to expected/requested type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetValue<T>()
        {
            return Converter.ChangeTo<T>(Value);
        }
    }
}
