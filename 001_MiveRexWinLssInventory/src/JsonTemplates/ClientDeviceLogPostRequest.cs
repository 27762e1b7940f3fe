/*
 * Body carrying one text value under the JSON key message.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    public class ClientDeviceLogPostRequest
    {
        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
