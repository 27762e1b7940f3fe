/*
 * Conversion helpers that swallow failures and return a fallback instead of throwing: the given
 * default for ToInt32 and ToString, and default(T) for the ChangeTo extension method.
 */
using System;

namespace MiveRex.WinLssInventory.Helpers
{
    public static class Converter
    {
        public static int ToInt32(object value, int defaultValue)
        {
            // Convert.ToInt32 turns null into 0, so null input returns 0, not defaultValue, while
            // "x" returns defaultValue.
            int i = defaultValue;
            try
            {
                i = Convert.ToInt32(value);
            }
            catch
            {
            }
            return i;
        }

        public static string ToString(object value, string defaultValue = null)
        {
            string r = null;
            try
            {
                // A null value throws here and so returns defaultValue.
                r = value.ToString();
            }
            catch
            {
                r = defaultValue;
            }
            return r;
        }

        public static T ChangeTo<T>(this object value)
        {
            T r = default(T);
            try
            {
                r = (T)System.Convert.ChangeType(value, typeof(T));
            }
            catch (Exception)
            {
            }
            return r;
        }
    }
}
