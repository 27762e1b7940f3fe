/*
 * Request body listing stock counts under items, each pairing an int lssStockId with a float
 * inStock. The constructor creates an empty list, so a request with no items serializes as an
 * empty array rather than null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    public class ClientDosagePostRequest
    {
        public ClientDosagePostRequest()
        {
            this.Items = new List<DosageItemPost>();
        }

        /// <summary>
        /// collection of items that where inventoried
        /// </summary>
        [JsonProperty("items")]
        public List<DosageItemPost> Items { get; set; }
    }

    public class DosageItemPost
    {
        [JsonProperty("lssStockId")]
        public int LssStockId { get; set; }

        [JsonProperty("inStock")]
        public float InStock { get; set; }
    }
}
