/*
 * Keeps one shared session object, created the first time Instance is read, that holds the login,
 * operator, pharmacy, device, token and barcode/redirect state. Other code reads and writes this
 * state directly through public fields and properties.
 */
namespace WinLSS.Helpers
{
    public class AppSession
    {
        public int updateAttemptCount;

        public int IsPageRedirectedNow;

        public int IsProcessingBarcode;

        /// <summary>
        /// This flag is static, so it belongs to the class itself rather than to the Instance
        /// object.
        /// </summary>
        public static bool IsAlertShowing = false;

        public string InventoryType { get; set; }

        public bool IsDosageOpened { get; set; }

        public string XApiKey { get; private set; }

        public string OperatorName { get; set; }

        public string PharmacyName { get; set; }

        public bool IsLoggedIn { get; set; }

        public bool ClearSearchPage { get; set; }

        public string DeviceName { get; set; }

        public string TimeOfLogin { get; set; }

        public string PharmacyBusinessId { get; set; }

        public string Token { get; set; }

        public string WinLssDeviceIdSaved { get; set; }

        public int CachedCountOfItemsInDosage { get; set; }

        /// <summary>
        /// The constructor is private, so every caller has to go through Instance. It sets a
        /// default operator name and XApiKey, and XApiKey cannot be changed from outside
        /// afterwards.
        /// </summary>
        private AppSession()
        {
            OperatorName = "neprihlásený";
            XApiKey = "YOUR_X_API_KEY";
        }

        private static AppSession instance;

        public static AppSession Instance
        {

            get
            {

                // The first read creates the object, and every later read returns that same
                // object.
                if (instance == null)
                {

                    instance = new AppSession();
                }

                return instance;
            }
        }

        /// <summary>
        /// Only the three name fields are blanked. IsLoggedIn, Token and the other fields keep
        /// their values, and OperatorName becomes empty instead of the constructor's default.
        /// </summary>
        public void ResetSettings()
        {
            OperatorName = string.Empty;
            DeviceName = string.Empty;
            PharmacyName = string.Empty;
        }

    }
}
