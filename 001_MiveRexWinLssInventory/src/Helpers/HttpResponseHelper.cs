/*
 * Turns an HttpResponseMessage into results for callers: two HandleResponse overloads read the
 * body and branch on success, 401 Unauthorized and other failures, and a parser converts a product
 * list body into ServerProductResponseDataItem objects. On 401 both overloads either await
 * Authentication.Loggout or throw UnauthorizedAccessException with the body, as
 * redirectUnauthorized decides. Other failures throw an Exception carrying the body unless a
 * callback takes them.
 */
using Newtonsoft.Json;
using MiveRex.WinLssInventory.JsonTemplates;
using MiveRex.WinLssInventory.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace MiveRex.WinLssInventory.Helpers
{
    public class HttpResponseHelper    {
        public static async Task<String> HandleResponse(HttpResponseMessage response, Action<String> onSuccess, Action<String> onError, Boolean redirectUnauthorized)
        {
            String body = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                onSuccess?.Invoke(body);
            }
            else
            {
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // After logging out, the body is still returned and neither callback runs.
                    if (redirectUnauthorized)
                    {
                        await MiveRex.WinLssInventory.Security.Authentication.Loggout();
                    }
                    else
                    {
                        throw new UnauthorizedAccessException(body);
                    }
                }
                else
                {

                    if (onError != null)
                    {
                        onError.Invoke(body);
                    }
                    else
                    {
                        throw new Exception(body);
                    }
                }
            }


            return body;

        }

        public static async Task<T> HandleResponse<T>(HttpResponseMessage response, Boolean redirectUnauthorized = true)
        {

            String body = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                // Result.FromJson<T> turns the body into T; anything it throws passes straight to
                // the caller.
                return Result.FromJson<T>(body);
            }
            else
            {
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    if (redirectUnauthorized)
                    {
                        await MiveRex.WinLssInventory.Security.Authentication.Loggout();
                        // default(T) is null for reference types, so callers get null after a 401
                        // with redirect.
                        return default(T);
                    }
                    else
                    {
                        throw new UnauthorizedAccessException(body);
                    }
                }
                else
                {
                    throw new Exception(body);
                }

            }     
        }


        /// <summary>
        /// A body that fails to deserialize, or is empty, is logged and yields the empty list created above.
        /// </summary>
        public static List<ServerProductResponseDataItem> ParseResponseProductDataItems(String response)
        {
            List<ServerProductResponseDataItem> itemsList = new List<ServerProductResponseDataItem>();

            try
            {
                // The ?? keeps the empty list when the body is empty or the JSON literal null,
                // since DeserializeObject returns null for both.
                itemsList = JsonConvert.DeserializeObject<List<ServerProductResponseDataItem>>(response) ?? itemsList;

                // fix null references
                itemsList = itemsList.Select((item) => {
                    // A null element in the array throws here. itemsList then still holds the
                    // unfixed deserialized list, and that list is what gets returned.
                    if(item.Expiration == null)
                    {
                        item.Expiration = "";
                    }
                    return item;
                }).ToList();

                // Items with zero or negative Quantity are dropped: with the setting on,
                // quantities 3, 0 and -1 leave only the item with 3.
                if (ApplicationSettings.IsHideZeroQuantitytItemsActive)
                {
                    itemsList = itemsList.Where((item) => {
                        return item.Quantity > 0;
                    }).ToList();
                }                

            } catch(Exception e)
            {
                Debug.WriteString("[winlss] HttpResponseHelper.cs ParseResponseProductDataItems Exception " + e.Message);
            }

            return itemsList;
        }

      

    }
}
