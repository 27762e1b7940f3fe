/*
 * JSON shape of one product record, with stock ids, names, prices, quantities, lot and expiration,
 * location, VAT values and a list of GTINs. Each key except quantityTotal must be present, null
 * allowed, or deserialization throws.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    /// <summary>
    /// product model
    /// </summary>
    public class ServerProductResponseDataItem
    {
        [JsonProperty("lssCardId", Required = Required.AllowNull)]
        public int LssCardId { get; set; }

        [JsonProperty("lssStockId", Required = Required.AllowNull)]
        public int LssStockId { get; set; }

        [JsonProperty("type", Required = Required.AllowNull)]
        public string Type { get; set; }

        [JsonProperty("rzl", Required = Required.AllowNull)]
        public string Rzl { get; set; }

        [JsonProperty("code", Required = Required.AllowNull)]
        public string Code { get; set; }

        [JsonProperty("name", Required = Required.AllowNull)]
        public string Name { get; set; }

        [JsonProperty("suplement", Required = Required.AllowNull)]
        public string Suplement { get; set; }

        /// <summary>
        /// Prices are double and quantity an int here, unlike the decimal and float of
        /// ServerDosageResponseDataItem, so values moved between the two need conversion.
        /// </summary>
        [JsonProperty("purchasePrice", Required = Required.AllowNull)]
        public double PurchasePrice { get; set; }

        [JsonProperty("salePrice", Required = Required.AllowNull)]
        public double SalePrice { get; set; }

        [JsonProperty("quantity", Required = Required.AllowNull)]
        public int Quantity { get; set; }

        [JsonProperty("stockNo", Required = Required.AllowNull)]
        public int StockNo { get; set; }

        [JsonProperty("lot", Required = Required.AllowNull)]
        public string Lot { get; set; }

        /// <summary>
        /// Expiration stays the raw JSON string; no date parsing happens in this class.
        /// </summary>
        [JsonProperty("expiration", Required = Required.AllowNull)]
        public string Expiration { get; set; }

        [JsonProperty("barCode", Required = Required.AllowNull)]
        public string BarCode { get; set; }

        [JsonProperty("producer", Required = Required.AllowNull)]
        public string Producer { get; set; }

        [JsonProperty("location", Required = Required.AllowNull)]
        public string Location { get; set; }

        [JsonProperty("inVat", Required = Required.AllowNull)]
        public int InputVAT { get; set; }

        [JsonProperty("outVat", Required = Required.AllowNull)]
        public int OutputVAT { get; set; }

        /// <summary>
        /// A present but null gtins key leaves GTINs null, so readers cannot assume a list.
        /// </summary>
        [JsonProperty("gtins", Required = Required.AllowNull)]
        public List<string> GTINs { get; set; }

        /// <summary>
        /// The only optional key; the JSON name quantityTotal maps to AdditionalQuantityInfo and an
        /// absent value leaves 0.
        /// </summary>
        [JsonProperty("quantityTotal", Required = Required.Default)]
        public int AdditionalQuantityInfo { get; set; }
    }
}
