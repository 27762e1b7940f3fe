/*
 * Carries one domain name under the JSON key domain; FromJson reads it from JSON text and ToJson
 * writes it back as indented JSON.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.Models
{
    public partial class DomainModel
    {
        [JsonProperty("domain")]
        public string DomainName { get; set; }
    }

    public partial class DomainModel
    {
        public static DomainModel FromJson(string json) => JsonConvert.DeserializeObject<DomainModel>(json);

        public string ToJson()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }
    }
}
