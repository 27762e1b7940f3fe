/*
 * Wraps a success flag with a payload and the full type name that says how to read it; FromJson
 * parses the wrapper and GetData turns the payload into a typed value.
 */
using Newtonsoft.Json;
using MiveRex.WinLssInventory.Helpers;
using System;

namespace MiveRex.WinLssInventory.Models
{
    public class DiamantResult
    {
        public bool IsSuccess { get; set; }
        public object Data { get; set; }
        public string DataType { get; set; }

        public DiamantResult()
        {
        }

        public static DiamantResult FromJson(string json) => JsonConvert.DeserializeObject<DiamantResult>(json);

        public T GetData<T>()
        {
            if (DataType == typeof(bool).FullName || DataType == typeof(int).FullName)
            {
                return Data.ToString().ChangeTo<T>();
            }
            else if (DataType == typeof(Exception).FullName)
            {
                // A payload typed as System.Exception is thrown here with its text as the message
                // instead of being returned.
                throw new Exception(Data?.ToString());
            }
            else
            {
                if (Data == null)
                {
                    return default(T);
                }

                return JsonConvert.DeserializeObject<T>(Data.ToString());
            }
        }
    }
}
