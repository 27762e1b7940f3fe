/*
 * Json.NET converter that writes a value's ToString text upper-cased (Red becomes RED) and, on
 * reading, returns the existing value without using the reader.
 */
using System;
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.Converters.Json
{
    public class EnumTypeNameConverter : JsonConverter
    {
        public override Boolean CanConvert(Type objectType)
        {
            // Matches only System.Enum itself, not a concrete enum type.
            if (objectType == typeof(Enum))
                return true;

            return false;
        }

        public override object ReadJson(JsonReader reader, Type objectType, Object existingValue, JsonSerializer serializer)
        {
            return existingValue;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var outputValue = value.ToString().ToUpper();
            writer.WriteValue(outputValue);
        }
    }
}
