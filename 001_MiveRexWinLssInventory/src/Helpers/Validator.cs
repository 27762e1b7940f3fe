/*
 * Static validation checks over object values; a value of an unsupported type yields false rather
 * than an exception.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MiveRex.WinLssInventory.Helpers
{
    public static class Validator
    {
        public static bool IsNullOrEmpty(object value)
        {
            bool isNullOrEmpty = false;

            if (value == null)
            {
                isNullOrEmpty = true;
            }
            else if (value is string)
            {
                // Only strings can be empty here. Any other non-null value, such as an empty list
                // or 0, counts as present.
                isNullOrEmpty = string.IsNullOrEmpty((string)value);
            }

            return isNullOrEmpty;
        }

        #region Comparison
        public static bool Compare(string key1, string key2, IReadOnlyDictionary<string, object> values)
        {
            bool isIdentical = false;

            // A missing key reads as null, so two missing keys compare as identical.
            object value1 = values.ContainsKey(key1) ? values[key1] : null;
            object value2 = values.ContainsKey(key2) ? values[key2] : null;

            // Strings compare ordinally and case-sensitively. Other values fall to == on object,
            // which compares references, so two separately boxed ints of 5 do not match, and a
            // string never matches a non-string.
            if (value1 is string && value2 is string)
            {
                isIdentical = ((string)value1).Equals((string)value2);
            }
            else if (value1 == value2)
            {
                isIdentical = true;
            }

            return isIdentical;
        }
        #endregion

        #region Size
        public static bool MinLength(object value, int length)
        {
            bool isValid = false;

            if (value is string)
            {
                // Non-strings fail. A length of 0 or less accepts any string, including the empty
                // one.
                isValid = ((string)value)?.Length >= length;
            }

            return isValid;
        }
        #endregion

        #region Email
        public static bool IsValidEmail(object value)
        {
            return value is string text && Regex.IsMatch(
                text,
                @"^[^@\s]+@[^@\s]+\.[^@\s]+$",
                RegexOptions.IgnoreCase,
                TimeSpan.FromMilliseconds(250)
            );
        }
        #endregion

        #region Numeric Range
        /// <summary>
        /// Bounds are inclusive. Only int, short and decimal are checked; long, double and others
        /// fail. Decimals are compared as they are, so 10.4m is above a max of 10.
        /// </summary>
        public static bool InRange(object value, int min, int max)
        {
            var isValid = false;

            if (value is int || value is short || value is decimal)
            {
                var number = Convert.ToDecimal(value);
                isValid = number >= min && number <= max;
            }

            return isValid;
        }
        #endregion
    }
}
