/*
 * Login error reply whose date, version, error_type and message keys must all be present and
 * non-null; deserialization throws otherwise, so a body lacking any of them is not accepted as
 * this type.
 */
using Newtonsoft.Json;
using System;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    public class ServerLoginErrorResponseData
    {
        [JsonProperty("date", Required = Required.Always)]
        public string Date { get; set; }

        [JsonProperty("version", Required = Required.Always)]
        public string Version { get; set; }

        [JsonProperty("error_type", Required = Required.Always)]
        public string ErrorType { get; set; }

        [JsonProperty("message", Required = Required.Always)]
        public string Message { get; set; }
    }
}
