/*
 * Item count of one dosage with its id and dates; all keys are optional, so missing dates read as
 * null and a missing count as 0.
 */
using Newtonsoft.Json;
using System;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    public class ServerItemsCountResponse
    {
        [JsonProperty("dosageId")]
        public string DosageId { get; set; }

        [JsonProperty("created")]
        public DateTime? Created { get; set; }

        [JsonProperty("closed")]
        public DateTime? Closed { get; set; }

        [JsonProperty("itemsCount")]
        public int ItemsCount { get; set; }
    }
}
