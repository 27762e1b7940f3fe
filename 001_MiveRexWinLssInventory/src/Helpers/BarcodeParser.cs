/*
 * Splits scanned barcode text into part, vendor and lot. Text containing a separator is read as
 * prefixed fields, P for part, V for vendor, T for lot; text without one is a part number
 * optionally followed by a space and a lot. Afterwards only the part has blacklisted characters
 * removed.
 */
using System;
using System.Linq;
using System.Text;

namespace MiveRex.WinLssInventory.Helpers
{
    public class BarcodeParser
    {
        public static string BarcodeText { get; set; }

        /// <summary>
        /// Null or empty text gives null, not an empty string, so an empty part run through a
        /// blacklist comes back null.
        /// </summary>
        private static string RemoveNotAllowedChars(string text, string blacklist)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            StringBuilder result = new StringBuilder();
            foreach (char c in text)
                if (blacklist.IndexOf(c) < 0)
                    result.Append(c);

            return result.ToString();
        }

        /// <summary>
        /// text must not be null. Fields start empty from BarcodeData.Empty, so the IsNullOrEmpty
        /// checks let the first field of each kind win and later duplicates are ignored.
        /// </summary>
        public static BarcodeData Parser(string text, string barcodeType, string blacklist)
        {
            BarcodeData data = BarcodeData.Empty;

            // The first two are the ASCII group and record separators; any mix of all five splits
            // the text.
            char[] separators = { (char)0x1D, (char)0x1E, '^', '*', '|' };
            string[] parts = text.Split(separators);
            if (parts.Length > 1)
            {
                foreach (string s in parts)
                {
                    // Fields of two characters or fewer are skipped, so "T5" sets nothing.
                    if (s.Length > 2)
                    {
                        if (s.StartsWith("P", StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrEmpty(data.Part))
                                data.Part = s.Substring(1).Trim();
                        }
                        else if (s.StartsWith("V", StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrEmpty(data.Vendor))
                                data.Vendor = s.Substring(1).Trim();
                        }
                        else if (s.StartsWith("T", StringComparison.OrdinalIgnoreCase))
                        {
                            if (string.IsNullOrEmpty(data.Lot))
                            {
                                // The lot is this field without its T, so "P12|T34|V56" gives
                                // "34".
                                data.Lot = s.Substring(1).Trim();
                            }
                        }
                        else if (parts.Where(p => p.StartsWith("T", StringComparison.OrdinalIgnoreCase)).Any() == false)
                        {
                            // Unprefixed fields fill the lot only when no field at all starts with
                            // T, even a skipped short one; the first character is dropped, so
                            // "P123|X456" gives lot "456".
                            if (string.IsNullOrEmpty(data.Lot))
                                data.Lot = s.Substring(1).Trim();
                        }
                    }
                }
            }
            else
            {
                if (parts[0].StartsWith("P", StringComparison.OrdinalIgnoreCase))
                    data.Part = parts[0].Substring(1).Trim();
                else
                {
                    //  ecc 200
                    data.Part = parts[0].Trim();
                    // Splits at the first space: "ABC 123" gives part "ABC" and lot "123"; the lot
                    // is not trimmed.
                    int separator = data.Part.IndexOf(' ');
                    if (separator > 0)
                    {
                        string s = data.Part;
                        data.Part = s.Substring(0, separator);
                        if (s.Length > separator + 1)
                            data.Lot = s.Substring(separator + 1);
                    }
                }
            }

            // The two-argument overload passes "-", so "P12-34" gives part "1234".
            if (!string.IsNullOrEmpty(blacklist))
                data.Part = RemoveNotAllowedChars(data.Part, blacklist);

            return data;
        }

        public static BarcodeData Parser(string text, string barcodeType)
        {
            return Parser(text, barcodeType, "-");
        }

        public struct BarcodeData
        {
            public string Vendor;
            public string Part;
            public string Lot;

            public static BarcodeData Empty
            {
                get
                {
                    return new BarcodeData(string.Empty, string.Empty, string.Empty);
                }
            }

            public BarcodeData(string vendor, string part, string lot)
            {
                Vendor = vendor;
                Part = part;
                Lot = lot;
            }

            public BarcodeData(string vendor, string part)
            {
                Vendor = vendor;
                Part = part;
                Lot = string.Empty;
            }
        }
    }
}
