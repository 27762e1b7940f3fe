/*
 * Holds one device row's data: pharmacy, device, operator, device id and the items-in-open-dosage
 * value, all kept as strings.
 */
namespace MiveRex.WinLssInventory.Models
{
    public class DeviceItemModel
    {
        public DeviceItemModel(string deviceName, string operatorName, string pharmacyName, string deviceId, string itemsInOpenDosage)
        {
            DeviceName = deviceName;
            OperatorName = operatorName;
            PharmacyName = pharmacyName;
            DeviceId = deviceId;
            ItemsInOpenDosage = itemsInOpenDosage;
        }

        /// <summary>
        /// Leaves every property null, so callers or object initializers must fill them in.
        /// </summary>
        public DeviceItemModel()
        {

        }

        public string PharmacyName { get; set; }
        public string DeviceName { get; set; }
        public string OperatorName { get; set; }
        public string DeviceId { get; set; }
        public string ItemsInOpenDosage { get; set; }
    }
}
