using System.Globalization;
using System.Text;

namespace MiveRex.WinLssInventory.Helpers
{
    public static class Strings
    {
        /// <summary>
        /// Returns the text without its diacritics ("Živica" gives "Zivica"); null gives an empty
        /// string.
        /// </summary>
        public static string RemoveDiacritics(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            var builder = new StringBuilder(text.Length);
            foreach (char c in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    builder.Append(c);
            }
            return builder.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
