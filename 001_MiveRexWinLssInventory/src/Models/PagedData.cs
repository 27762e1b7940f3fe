/*
 * Generic wrapper for a JSON body holding a totalCount and a data value of type T.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.Models
{
    public class PagedData<T>
    {
        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }

        [JsonProperty("data")]
        public T Data { get; set; }
    }
}
