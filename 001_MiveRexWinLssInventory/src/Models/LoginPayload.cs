/*
 * Serializes a token, login, optional domain and roles to indented JSON. Domain and roles are left
 * out of the output when null, while a null token or login is still written as null.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.Models
{
    public class LoginPayload
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("domain", NullValueHandling = NullValueHandling.Ignore)]
        public string Domain { get; set; }

        [JsonProperty("roles", NullValueHandling = NullValueHandling.Ignore)]
        public string[] Roles { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

    }
}
