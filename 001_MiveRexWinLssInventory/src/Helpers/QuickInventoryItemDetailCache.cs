/*
 * Static GTIN string list shared by all code in the app.
 */
using System.Collections.Generic;

namespace MiveRex.WinLssInventory.Helpers
{
    public class QuickInventoryItemDetailCache    {
        public static List<string> GTINs = new List<string>();
    }
}
