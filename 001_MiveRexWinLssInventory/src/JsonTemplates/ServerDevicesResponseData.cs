/*
 * Two JSON shapes for device records: one for a device with its operator and pharmacy details, one
 * for other devices with their open dosage state. Keys marked Required.AllowNull must appear in
 * the JSON, possibly as null, or Newtonsoft throws while deserializing.
 */
using Newtonsoft.Json;
using System;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    /// <summary>
    /// contains info about given device / user 
    /// </summary>
    public class ServerDeviceResponseData
    {
        /// <summary>
        /// Every key of this class is required but nullable, so a response missing any one of them
        /// fails to deserialize.
        /// </summary>
        [JsonProperty("deviceId", Required = Required.AllowNull)]
        public string DeviceId { get; set; }

        [JsonProperty("deviceName", Required = Required.AllowNull)]
        public string DeviceName { get; set; }

        [JsonProperty("lssOperatorId", Required = Required.AllowNull)]
        public int LssOperatorId { get; set; }

        [JsonProperty("operatorName", Required = Required.AllowNull)]
        public string OperatorName { get; set; }

        [JsonProperty("pharmacyName", Required = Required.AllowNull)]
        public string PharmacyName { get; set; }

        [JsonProperty("pharmacyCity", Required = Required.AllowNull)]
        public string PharmacyCity { get; set; }

        [JsonProperty("pharmacyStreet", Required = Required.AllowNull)]
        public string PharmacyStreet { get; set; }

        [JsonProperty("pharmacyZip", Required = Required.AllowNull)]
        public string PharmacyZip { get; set; }

        [JsonProperty("pharmacyBusinessId", Required = Required.AllowNull)]
        public string PharmacyBusinessId { get; set; }

        /// <summary>
        /// Dates stay as strings here, unlike the DateTime? fields of
        /// ServerDevicesOtherResponseData, so no date parsing happens for this class.
        /// </summary>
        [JsonProperty("registered", Required = Required.AllowNull)]
        public string Registered { get; set; }

        [JsonProperty("modified", Required = Required.AllowNull)]
        public string Modified { get; set; }
    }

    /// <summary>
    /// contains info about other devices
    /// </summary>
    public class ServerDevicesOtherResponseData
    {
        [JsonProperty("deviceId", Required = Required.AllowNull)]
        public string DeviceId { get; set; }

        [JsonProperty("deviceName", Required = Required.AllowNull)]
        public string DeviceName { get; set; }

        [JsonProperty("lssOperatorId", Required = Required.AllowNull)]
        public int LssOperatorId { get; set; }

        [JsonProperty("operatorName", Required = Required.AllowNull)]
        public string OperatorName { get; set; }

        [JsonProperty("isOpenDosage", Required = Required.AllowNull)]
        public bool IsOpenDosage { get; set; }

        /// <summary>
        /// From here on keys are optional: a missing itemsInOpenDosage leaves 0 and missing dates
        /// leave null.
        /// </summary>
        [JsonProperty("itemsInOpenDosage")]
        public int ItemsInOpenDosage { get; set; }

        /// <summary>
        /// Nullable, so a JSON null deserializes without error.
        /// </summary>
        [JsonProperty("registered")]
        public DateTime? Registered { get; set; }

        [JsonProperty("modified")]
        public DateTime? Modified { get; set; }
    }
}
