/*
 * Describes a dosage as returned in JSON: a header with its id and creation time plus a list of
 * item records, each with stock ids, product text, prices, quantities, lot, expiration and VAT
 * values. Item keys are all required but may be null, while header keys are optional.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    public class ServerDosageResponseDataItem
    {
        /// <summary>
        /// A missing key in any single item fails deserialization of the whole response, since
        /// every property here uses Required.AllowNull.
        /// </summary>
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
        /// Prices and InStock are decimal while Quantity is float; copying InStock into the float
        /// DosageItemPut.InStock needs an explicit cast.
        /// </summary>
        [JsonProperty("purchasePrice", Required = Required.AllowNull)]
        public decimal PurchasePrice { get; set; }

        [JsonProperty("salePrice", Required = Required.AllowNull)]
        public decimal SalePrice { get; set; }

        [JsonProperty("quantity", Required = Required.AllowNull)]
        public float Quantity { get; set; }

        [JsonProperty("stockNo", Required = Required.AllowNull)]
        public int StockNo { get; set; }

        [JsonProperty("lot", Required = Required.AllowNull)]
        public string Lot { get; set; }

        [JsonProperty("expiration", Required = Required.AllowNull)]
        public DateTime? Expiration { get; set; }

        [JsonProperty("barCode", Required = Required.AllowNull)]
        public string BarCode { get; set; }

        [JsonProperty("inVat", Required = Required.AllowNull)]
        public int InputVAT { get; set; }

        [JsonProperty("outVat", Required = Required.AllowNull)]
        public int OutputVat { get; set; }

        /// <summary>
        /// A string id, the same type as DosageItemPut.DosageItemId, while LssStockId is the int
        /// that DosageItemPost carries.
        /// </summary>
        [JsonProperty("dosageItemId", Required = Required.AllowNull)]
        public string DosageItemId { get; set; }

        [JsonProperty("inStock", Required = Required.AllowNull)]
        public decimal InStock { get; set; }

        [JsonProperty("producer", Required = Required.AllowNull)]
        public string Producer { get; set; }
    }

    public class ServerDosageResponseProductList
    {
        [JsonProperty("dosageId")]
        public string DosageId { get; set; }

        /// <summary>
        /// Non-nullable, so an absent created key leaves DateTime.MinValue; an absent items key
        /// leaves Items null rather than empty.
        /// </summary>
        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("items")]
        public List<ServerDosageResponseDataItem> Items { get; set; }

    }


}
