/*
 * JSON body with one error object; FromJson throws when the text cannot be deserialized.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.Models
{
    public class ResultError
    {
        [JsonProperty("error")]
        public Error Error { get; set; }

        public static ResultError FromJson(string json)
        {
            return JsonConvert.DeserializeObject<ResultError>(json);
        }
    }
}
