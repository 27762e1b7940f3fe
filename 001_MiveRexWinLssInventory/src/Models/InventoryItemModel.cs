/*
 * Display model for one inventory line, holding every value as a string, plus an observable list
 * of detail rows for that line.
 */
namespace MiveRex.WinLssInventory.Models
{
    using System.Collections.ObjectModel;

    public class InventoryItemModel
    {
        public string ConfirmSendPageDetailString { get; set; }

        public string ItemName { get; set; }

        public string ItemCode { get; set; }

        public string ItemCount { get; set; }

        public string ItemStockNo { get; set; }

        public string ItemSuplement { get; set; }

        public string ItemLot { get; set; }
        public string ItemInStock { get; set; }

        public string ItemSalePrice { get; set; }

        public string ItemExpiration { get; set; }

        public ObservableCollection<InventoryItemDetailModel> InventoryItemDetails { get; set; }

        /// <summary>
        /// Leaves InventoryItemDetails null; only the five-argument constructor creates the list.
        /// </summary>
        public InventoryItemModel()
        {

        }

        /// <summary>
        /// Argument order is name, suplement, code, count, stock number; lot, in-stock, sale price
        /// and expiration stay null.
        /// </summary>
        public InventoryItemModel(string itemName, string itemSuplement, string itemCode, string itemCount, string itemStockNo)
        {
            this.InventoryItemDetails = new ObservableCollection<InventoryItemDetailModel>();
            this.ItemName = itemName;
            this.ItemCode = itemCode;
            this.ItemCount = itemCount;
            this.ItemStockNo = itemStockNo;
            this.ItemSuplement = itemSuplement;
        }
    }
}
