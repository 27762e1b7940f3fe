using Newtonsoft.Json;
namespace MiveRex.WinLssInventory.JsonTemplates
{
    /// <summary>
    /// reponse data for when device steals another device
    /// </summary>
    public class DeviceStealResponseData
    {
        [JsonProperty("message", Required = Required.AllowNull)]
        public string Message { get; set; }
    }
}
