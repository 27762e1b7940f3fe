/*
 * Describes an error as four strings (description, code, key and stack) mapped to lowercase JSON
 * keys; FromJson builds an instance from JSON text and leaves missing keys null.
 */
namespace MiveRex.WinLssInventory.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public class Error
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("stack")]
        public string Stack { get; set; }

        public Error()
        {
        }


        public static Error FromJson(string json) => JsonConvert.DeserializeObject<Error>(json);
    }
}
