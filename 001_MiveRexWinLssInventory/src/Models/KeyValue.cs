/*
 * Key and value pair whose ToString gives "Lot: A1" for key Lot and value A1, and the type name
 * when Key is null or empty.
 */
using System;

namespace MiveRex.WinLssInventory.Models
{
    public class KeyValue
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            if (!String.IsNullOrEmpty(this.Key))
                return this.Key + ": " + this.Value;

            return base.ToString();
        }
    }
}
