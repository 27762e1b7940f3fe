/*
 * Login request body with key, device and deviceName; null properties are still written as JSON
 * nulls.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    public class ClientLoginRequestData
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("device")]
        public string Device { get; set; }

        [JsonProperty("deviceName")]
        public string DeviceName { get; set; }
    }
}
