using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MiveRex.WinLssInventory.Helpers
{
    public class UrlHelper
    {
        /// <summary>
        /// Appends the given query keys and values to the URI; other values than dates and times
        /// are escaped.
        /// </summary>
        /// <param name="baseUrl">The URI to append the keys and values to.</param>
        /// <param name="path">Path that would point to some resource.</param>
        /// <param name="queryParams">query params as key</param>
        /// <returns>The URI with the keys and values appended.</returns>
        public static Uri CreateUri(string baseUrl, string path, params KeyValuePair<string, object>[] queryParams)
        {
            var uri = baseUrl + "/" + path;

            if (!queryParams.Any())
            {
                return new Uri(uri);
            }
            var uriBuilder = new UriBuilder(uri);

            if (queryParams != null && queryParams.Length > 0)
            {
                var queryString = new StringBuilder();

                foreach (var queryParam in queryParams)
                {
                    if (queryParam.Value != null)
                    {
                        if (queryString.Length > 0)
                        {
                            queryString.Append("&");
                        }

                        if (queryParam.Value is DateTime)
                        { 
                            queryString.AppendFormat("{0}={1:yyyy-MM-dd HH:mm:ss}", queryParam.Key, queryParam.Value);
                        } else if (queryParam.Value is TimeSpan)
                        {
                            // Only the hours part of the TimeSpan is printed, so 1 day 2 hours
                            // renders as "02:00:00".
                            queryString.AppendFormat("{0}={1:hh\\:mm\\:ss}", queryParam.Key, queryParam.Value);
                        } else
                        {
                            queryString.Append(string.Format("{0}={1}", queryParam.Key, Uri.EscapeDataString(queryParam.Value.ToString())));
                        }
                        
                    }
                }

                uriBuilder.Query = queryString.ToString();
            }

            return uriBuilder.Uri;
        }

        /// <summary>
        /// URL-safe Base64 with padding removed. "hi?" gives "aGk/", then "aGk_". "h" gives "aA==",
        /// then "aA".
        /// </summary>
        public static string Base64UrlEncode(string input)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(input)).Replace('+', '-').Replace('/', '_').Replace("=", "");
        }
    }
}
