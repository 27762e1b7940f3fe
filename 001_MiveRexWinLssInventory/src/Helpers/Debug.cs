/*
 * Static log sink that, when remote logging is on and the session is logged in, wraps a message in
 * a ClientDeviceLogPostRequest and posts it as JSON to the device/log service, using the session
 * token as API key. PostDataApiWithKey is a POST helper of its own whose body makes no WriteString
 * call, so posting an entry does not feed back into WriteString from that method.
 */
using MiveRex.WinLssInventory.JsonTemplates;
using DevExpress.XamarinForms.DataGrid;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.Security;
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Helpers
{  
    public class Debug    {
        public static bool IsLoggingEnabled { get; set; }
        public static bool IsRemoteLoggingEnabled { get; set; }
        

        public static async Task<String> PostDataApiWithKey(string ApiKey, string data, string Service,
            OptionalParam<bool> isHttpSuccess = null)
        {
            string result;

            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(ApplicationSettings.URL + Service + "/");
                    httpClient.DefaultRequestHeaders.Add("X-API-key", ApiKey);
                    
                    var content = new StringContent(data, Encoding.UTF8, "application/json");

                    // A non-success status still returns the response body, and only the optional
                    // flag tells the two cases apart. On an exception the flag is left as it was
                    // (false for a fresh OptionalParam) and the text starts with Error:.
                    HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(httpClient.BaseAddress, content);
                    result = await httpResponseMessage.Content.ReadAsStringAsync();
                    
                    if (httpResponseMessage.IsSuccessStatusCode)
                    {
                        if(isHttpSuccess != null)
                        {
                            isHttpSuccess.IsSuccess = true;
                        }                        
                    } else
                    {
                        if(isHttpSuccess != null)
                        {
                            isHttpSuccess.IsSuccess = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result = "Error: " + e.Message;
            }

            return result;
        }

        public static async void WriteString(string toLog) {
            if (IsRemoteLoggingEnabled && WinLSS.Helpers.AppSession.Instance.IsLoggedIn)
            {
                var log = new ClientDeviceLogPostRequest() { Message = toLog };
                String loggin_data = JsonConvert.SerializeObject(log);
                // Not awaited: WriteString returns before the post ends and the returned text is
                // dropped, so log failures are not seen by the caller.
                MiveRex.WinLssInventory.Helpers.Debug.PostDataApiWithKey(WinLSS.Helpers.AppSession.Instance.Token, loggin_data, "device/log");
            }
        }
    }
}
