/*
 * Describes a table filter as JSON: the field to filter on, the value as text, a filter type and
 * data type written through EnumTypeNameConverter, and optional matching parameters.
 */
using MiveRex.WinLssInventory.Enums;
using Newtonsoft.Json;
using MiveRex.WinLssInventory.Converters.Json;

namespace MiveRex.WinLssInventory.Models
{
    public class Filter
    {
        [JsonProperty("fieldName")]
        public string FieldName { get; set; }

        [JsonProperty("type")]
        [JsonConverter(typeof(EnumTypeNameConverter))]
        public FilterType FilterType { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("dataType")]
        [JsonConverter(typeof(EnumTypeNameConverter))]
        public FilterDataType DataType { get; set; }

        /// <summary>
        /// When Parameters is null, the params key is left out of the JSON.
        /// </summary>
        [JsonProperty("params", NullValueHandling = NullValueHandling.Ignore)]
        public FilterParams Parameters { get; set; }
    }

    /// <summary>
    /// Each flag is nullable and dropped from the JSON when null, so only set options are sent; for
    /// example, StartsWith true alone yields just startsWith.
    /// </summary>
    public class FilterParams
    {
        [JsonProperty("caseSensitive", NullValueHandling = NullValueHandling.Ignore)]
        public bool? CaseSensitive { get; set; }

        [JsonProperty("startsWith", NullValueHandling = NullValueHandling.Ignore)]
        public bool? StartsWith { get; set; }

        [JsonProperty("endsWith", NullValueHandling = NullValueHandling.Ignore)]
        public bool? EndsWith { get; set; }

        [JsonProperty("anywhere", NullValueHandling = NullValueHandling.Ignore)]
        public bool? Anywhere { get; set; }
    }
}
