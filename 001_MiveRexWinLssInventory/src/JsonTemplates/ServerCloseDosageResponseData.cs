/*
 * Empty reply type; Newtonsoft ignores JSON keys with no matching member, so any object
 * deserializes.
 */
using Newtonsoft.Json;

namespace MiveRex.WinLssInventory.JsonTemplates
{
    public class ServerCloseDosageResponseData
    {
    }
}
