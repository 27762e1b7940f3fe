/*
 * Contents of a scanned JSON QR code. Key, checkLotExpiration, operatorName and lssOperatorId must
 * all be present and non-null or deserializing throws.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    public class ServerQRCodeData
    {
        [JsonProperty("key", Required = Required.Always)]
        public string Key { get; set; }

        [JsonProperty("checkLotExpiration", Required = Required.Always)]
        public bool CheckLotExpiration { get; set; }

        [JsonProperty("operatorName", Required = Required.Always)]
        public string OperatorName { get; set; }

        [JsonProperty("lssOperatorId", Required = Required.Always)]
        public int LssOperatorId { get; set; }

        /// <summary>
        /// Nullable and optional, so an absent hideItemsCount reads as null rather than false.
        /// </summary>
        [JsonProperty("hideItemsCount", Required = Required.Default)]
        public bool? HideItemsCount { get; set; }
    }
}
