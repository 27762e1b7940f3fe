/*
 * Instance helpers for the app's REST calls. GetDataWithApiKey, PostDataApiWithKey and
 * PutDataWithApiKey start their URL with ApplicationSettings.URL, a service name and a slash, and
 * send the key in an X-API-Key header; SimpleGet takes a full URL and sends no key. The HttpClient
 * methods create and dispose a client per call, return the body even for error statuses, report
 * success through the optional OptionalParam<bool>, and turn exceptions into text starting with
 * Error:. PutDataWithApiKey uses WebClient instead and returns an empty string when it fails. URLs
 * and results are written to Debug.WriteString.
 */
using System;
using System.Net;
using System.Text;
using MiveRex.WinLssInventory.JsonTemplates;
using System.Net.Http;
using System.Threading.Tasks;
using WinLSS.Helpers;

namespace MiveRex.WinLssInventory.Helpers
{
    public class HttpHelper
    {
        public async Task<String> GetDataWithApiKey(string ApiKey, string data, string Service,
            OptionalParam<bool> isHttpSuccess = null, bool escapeCharacters = true)
        {
            var fullUrl = "";
            string result;

            try
            {
                using (var httpClient = new HttpClient())
                {
                    // With escaping, data becomes one path segment, so a/b c is sent as a%2Fb%20c.
                    // Without escaping, a slash in data adds further segments.
                    if (escapeCharacters)
                    {
                        fullUrl = ApplicationSettings.URL + Service + "/" + Uri.EscapeDataString(data);
                    } else
                    {
                        fullUrl = ApplicationSettings.URL + Service + "/" + data;
                    }
                    
                    httpClient.BaseAddress = new Uri(fullUrl);

                    Debug.WriteString("[winlss] HttpHelper.cs GetDataWithApiKey url -> " + fullUrl);
                    
                    // Unlike the POST and PUT helpers, this one leaves the header out entirely for
                    // a null or empty key.
                    if(ApiKey != null && ApiKey != "")
                    {
                        httpClient.DefaultRequestHeaders.Add("X-API-Key", ApiKey);
                    }

                    Debug.WriteString("[winlss] HttpHelper.cs GetDataWithApiKey X-API-Key header is  " + (string.IsNullOrEmpty(ApiKey) ? "empty" : "set"));

                    // GetAsync is given the BaseAddress itself, so the full URL, data included, is
                    // the request target.
                    HttpResponseMessage httpResponseMessage = await httpClient.GetAsync(httpClient.BaseAddress);
                    result = await httpResponseMessage.Content.ReadAsStringAsync();

                    Debug.WriteString("[winlss] HttpHelper.cs GetDataWithApiKey result " + result);

                    // An error status still returns its body and only isHttpSuccess marks it. On
                    // an exception the flag is not touched.
                    if (httpResponseMessage.IsSuccessStatusCode)
                    {
                        if (isHttpSuccess != null)
                        {
                            isHttpSuccess.IsSuccess = true;
                        }
                    }
                    else
                    {
                        if (isHttpSuccess != null)
                        {
                            isHttpSuccess.IsSuccess = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result = "Error: " + e.Message;
                Debug.WriteString("[winlss] HttpHelper.cs GetDataWithApiKey " + fullUrl + " Exception " + e.Message);
            }
            return result;
        }

        public async Task<String> SimpleGet(string url, OptionalParam<bool> isHttpSuccess = null)
        {
            string result;
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // url must be absolute. A relative string makes the Uri constructor throw,
                    // which ends up as Error: text.
                    httpClient.BaseAddress = new Uri(url);

                    Debug.WriteString("[winlss] HttpHelper.cs SimpleGet url -> " + url);

                    HttpResponseMessage httpResponseMessage = await httpClient.GetAsync(httpClient.BaseAddress);
                    // The bytes are decoded as UTF-8 whatever charset the response declares,
                    // whereas ReadAsStringAsync would follow a declared charset.
                    var byteResult = await httpResponseMessage.Content.ReadAsByteArrayAsync();
                    result = Encoding.UTF8.GetString(byteResult);
                    Debug.WriteString("[winlss] HttpHelper.cs SimpleGet result " + result);

                    if (httpResponseMessage.IsSuccessStatusCode)
                    {
                        if (isHttpSuccess != null)
                        {
                            isHttpSuccess.IsSuccess = true;
                        }
                    } else
                    {
                        if (isHttpSuccess != null)
                        {
                            isHttpSuccess.IsSuccess = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteString("[winlss] HttpHelper.cs SimpleGet " + url + " Exception " + e.Message);
                result = "Error: " + e.Message;
            }
            return result;
        }

        public async Task<String> PostDataApiWithKey(string ApiKey, string data, string Service,
            OptionalParam<bool> isHttpSuccess = null)
        {
            var url = "";
            string result;

            try
            {
                using (var httpClient = new HttpClient())
                {
                    httpClient.BaseAddress = new Uri(ApplicationSettings.URL + Service + "/");
                    // Set after the Uri is built, so if building it throws, the catch logs an
                    // empty url.
                    url = ApplicationSettings.URL + Service + "/";
                    Debug.WriteString($"[winlss] HttpHelper.cs PostDataApiWithKey url -> {httpClient.BaseAddress}");
                    Debug.WriteString("[winlss] HttpHelper.cs PostDataApiWithKey sent POST data are " + data);
                    httpClient.DefaultRequestHeaders.Add("X-API-key", ApiKey);
                    Debug.WriteString("[winlss] HttpHelper.cs PostDataApiWithKey X-API-Key header is  " + (string.IsNullOrEmpty(ApiKey) ? "empty" : "set"));

                    // data is sent as given with content type application/json, so it must already
                    // be JSON text.
                    var content = new StringContent(data, Encoding.UTF8, "application/json");

                    HttpResponseMessage httpResponseMessage = await httpClient.PostAsync(httpClient.BaseAddress, content);
                    result = await httpResponseMessage.Content.ReadAsStringAsync();

                    if (httpResponseMessage.IsSuccessStatusCode)
                    {
                        if (isHttpSuccess != null)
                        {
                            isHttpSuccess.IsSuccess = true;
                        }
                    }
                    else
                    {
                        if (isHttpSuccess != null)
                        {
                            isHttpSuccess.IsSuccess = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                result = "Error: " + e.Message;
                Debug.WriteString("[winlss] HttpHelper.cs PostDataApiWithKey " + url + " Exception " + e.Message);
            }

            return result;
        }

        public async Task<String> PutDataWithApiKey(string ApiKey, string data, string Service, OptionalParam<bool> httpStatus = null)
        {
            string result = "";
            
            var url = "";
            
            try
            {
                // WebClient runs UploadData synchronously and the method contains no await, so the
                // caller's thread blocks for the whole request and the returned task is already
                // complete.
                using (var wb = new WebClient())
                {
                    wb.Encoding = Encoding.UTF8;

                    wb.Headers.Add("X-API-key", ApiKey);

                    url = ApplicationSettings.URL + Service + "/";

                    Debug.WriteString("[winlss] HttpHelper.cs PutDataWithApiKey url -> " + url);

                    // WebClient throws for an error status, so both failed requests and exceptions
                    // leave result as the empty string, with no Error: prefix.
                    byte[] response = wb.UploadData(url, "PUT", Encoding.UTF8.GetBytes(data));
                    result = Encoding.UTF8.GetString(response);

                };
            }
            catch (Exception e)
            {
                Debug.WriteString("[winlss] HttpHelper.cs PutDataWithApiKey " +url + " Exception " + e.Message);
            }        

            return result;
        }

    }
}
