/*
 * Reply with an optional message; an absent key leaves Message null.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    public class ServerDosagePostResponse
    {
        [JsonProperty("message", Required = Required.Default)]
        public string Message { get; set; }

    }
}
