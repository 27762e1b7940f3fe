/*
 * Holds process-wide settings as static members: two server base addresses read from environment
 * variables with fixed fallbacks, and boolean switches that start false and keep whatever value
 * code last assigned.
 */
namespace MiveRex.WinLssInventory.Helpers
{
    public class ApplicationSettings
    {
        /// <summary>
        /// The environment variable is read once, no later than the first use of this class, so
        /// changing WINLSS_URL afterwards does not change this value.
        /// </summary>
        public static string URL = System.Environment.GetEnvironmentVariable("WINLSS_URL") ?? "https://inventory.example/";

        /// <summary>
        /// Base address of the update server; CheckForUpdate appends support/....
        /// </summary>
        public static string UpdateURL = System.Environment.GetEnvironmentVariable("WINLSS_UPDATE_URL") ?? "https://updates.example/";

        public static bool IsCameraUsedForScanning { get; set; }

        public static bool IsHideCountOfAllItemsActive { get; set; }

        public static bool IsDeveloperBuild { get; set; }

        public static bool IsHideZeroQuantitytItemsActive { get; set; }

        public static bool IsGoBackFromDetailsOnKeyboardSubmitInactive { get; set; }

        public static bool IsSoundOnScanInactive { get; set; }

        public static bool IsDisplayAllItemsCountsActive { get; set; }

        public static bool OnlyCameraAvailableForScanning { get; set; }

        public static bool IsHideCountOfAllItemsActiveOnly { get; set; }
    }
}
