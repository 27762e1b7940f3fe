/*
 * Static JSON helpers: FromJson and ErrorResultFromJson throw on input that cannot be
 * deserialized, while the Try versions return default(T) or null instead.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.Models
{
    public class Result
    {
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// error stays null on success; on failure it holds the same text parsed as ResultError, or
        /// null if that parse fails too.
        /// </summary>
        public static T TryFromJson<T>(string json, out ResultError error)
        {
            error = null;
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch
            {
                error = TryErrorResultFromJson(json);
                return default(T);
            }
        }

        public static ResultError ErrorResultFromJson(string json)
        {
            return JsonConvert.DeserializeObject<ResultError>(json);
        }

        public static ResultError TryErrorResultFromJson(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<ResultError>(json);
            }
            catch
            {
                return null;
            }
        }

    }
}
