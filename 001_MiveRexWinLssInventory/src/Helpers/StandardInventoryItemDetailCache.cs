/*
 * Static fields shared app-wide: a type, a serial number and a GTIN list. Both strings start null.
 */
using System;
using System.Collections.Generic;

namespace MiveRex.WinLssInventory.Helpers
{
    public class StandardInventoryItemDetailCache    {
        public static String Type { get; set; }
        public static String SerialNumber { get; set; }
        public static List<string> GTINs = new List<string>();
    }
}
