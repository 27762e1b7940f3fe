/*
 * Plain data holder for one stock item, with ids, codes, name, prices, quantity, lot, optional
 * expiration, barcode and VAT values, all as read-write properties with no logic.
 */
using System;

namespace WinLSS.Helpers
{
    public class DrugItem
    {
        public DrugItem()
        {
        }


        public int LssCardId { get; set; }

        public int LssStockId { get; set; }

        public string Type { get; set; }

        public string Rzl { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Suplement { get; set; }

        public double PurchasePrice { get; set; }

        public double SalePrice { get; set; }

        public double Quantity { get; set; }

        public int StockNo { get; set; }

        public string Lot { get; set; }

        /// <summary>
        /// This stays null when no expiration date has been set.
        /// </summary>
        public DateTime? Expiration { get; set; }

        public string BarCode { get; set; }

        public int InVat { get; set; }

        public int OutVat { get; set; }

    }
}
