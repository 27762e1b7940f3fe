/*
 * Carries a domain name, login and hash that serialize under the JSON keys domain, login and hash;
 * ToJson turns the object into indented JSON text.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.Models
{
    public partial class AutoLogin
    {
        [JsonProperty("domain")]
        public string DomainName { get; set; }

        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("hash")]
        public string Hash { get; set; }
    }

    public partial class AutoLogin
    {
        public string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }
    }
}
