/*
 * JSON pair of login and hash. FromJson returns null instead of throwing when the text is not
 * valid JSON for this shape, and keys missing from the JSON leave their properties null.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.Models
{
    public class LoginHash
    {
        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("hash")]
        public string Hash { get; set; }

        public static LoginHash FromJson(string json)
        {
            LoginHash lh = null;
            try
            {
                lh = JsonConvert.DeserializeObject<LoginHash>(json);
            }
            catch
            {
                // entity is wrong
            }
            return lh;
        }
    }
}
