/*
 * Successful login reply: message, token and tokenLife must be present and non-null or
 * deserializing throws, while device must be present but may be null. TokenLife is kept as text.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    public class ServerLoginSuccessResponseData
    {
        [JsonProperty("message", Required = Required.Always)]
        public string Message { get; set; }

        [JsonProperty("token", Required = Required.Always)]
        public string Token { get; set; }

        [JsonProperty("tokenLife", Required = Required.Always)]
        public string TokenLife { get; set; }

        [JsonProperty("device", Required = Required.AllowNull)]
        public string Device { get; set; }
    }
}
