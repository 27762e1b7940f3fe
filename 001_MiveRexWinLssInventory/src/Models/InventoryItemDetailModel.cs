/*
 * Holds one inventory item's price, lot, count, expiration, raw JSON data and associated GTINs,
 * all as text, and notifies listeners when its visited marker changes.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MiveRex.WinLssInventory.Models
{
    public class InventoryItemDetailModel : INotifyPropertyChanged
    {
        private string _itemVisited;
        public string Price { get; set; }
        public string Lot { get; set; }
        public string Count { get; set; }
        public string Expiration { get; set; }
        public string ItemDataInJsonStringFormat { get; set; }
        public List<string> AssociatedGTINs { get; set; }

        public string ItemVisited
        {
            get => _itemVisited;
            set
            {
                // Because the event is raised only on a real change, assigning the same value
                // twice fires one notification, not two.
                if (_itemVisited != value)
                {
                    _itemVisited = value;
                    OnPropertyChanged("ItemVisited");
                }
            }
        }

        public InventoryItemDetailModel(string price, string expiration, string lot, string count, string itemDataInJsonStringFormat, string visited)
        {
            Price = price;
            Expiration = expiration;
            Lot = lot;
            Count = count;
            // This goes through the property, but no handler can be attached yet, so no event
            // fires here.
            ItemVisited = visited;
            ItemDataInJsonStringFormat = itemDataInJsonStringFormat;
            AssociatedGTINs = new List<string>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The property is static, so one shared item is visible to all code rather than one per
        /// instance.
        /// </summary>
        public static InventoryItemDetailModel ActiveObjectInDetail { get; set; }

    }
}
