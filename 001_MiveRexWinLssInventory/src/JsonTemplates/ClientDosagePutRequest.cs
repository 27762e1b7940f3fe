/*
 * Request body listing counts under items, each pairing a string dosageItemId with a float
 * inStock. The constructor creates an empty list, so a request with no items serializes as an
 * empty array rather than null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    public class ClientDosagePutRequest
    {
        public ClientDosagePutRequest()
        {
            this.Items = new List<DosageItemPut>();
        }

        /// <summary>
        /// collection of items that where inventoried
        /// </summary>
        [JsonProperty("items")]
        public List<DosageItemPut> Items { get; set; }
    }

    public class DosageItemPut
    {
        [JsonProperty("dosageItemId")]
        public string DosageItemId { get; set; }

        [JsonProperty("inStock")]
        public float InStock { get; set; }
    }
}
