/*
 * HTTP client for the server whose base address is read from the "Server" setup item on every
 * request. Each instance owns one HttpClient with a 60-second timeout. Its handler accepts a
 * server certificate only when no SSL policy errors were found. Authentication creates one
 * instance per login and disposes it afterwards. Login sends basic credentials in the header and
 * the domain in a JSON body. AutoLogin sends the login, hash and domain together in the body. Both
 * parse a LoginPayload on a success status and throw otherwise. Update downloads a package and
 * passes its bytes to a platform file helper.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Net.Security;
using System.Text;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Interfaces;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.Setup;
using MiveRex.WinLssInventory.Enums;
using System.Net;
using System.IO;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Services
{
    public class DiamantService : IDiamantService
    {
        /// <summary>
        /// Owned by this instance and set to null by Dispose. After that, setting Timeout only
        /// stores the value.
        /// </summary>
        private HttpClient client;
        private int timeout;

        /// <summary>
        /// The value is in seconds. The setter applies it to the client at once when one exists.
        /// </summary>
        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
                if (client != null)
                {
                    client.Timeout = TimeSpan.FromSeconds(timeout);
                }
            }
        }

        public DiamantService()
        {
            client = new HttpClient(new HttpClientHandler
            {   ServerCertificateCustomValidationCallback = (HttpRequestMessage sender, X509Certificate2 cert, X509Chain chain, SslPolicyErrors sslPolicyErrors) =>
                {
                    // The certificate passes only when the platform's own validation reported no
                    // errors.
                    return sslPolicyErrors == SslPolicyErrors.None;
                }
            }, false);

            Timeout = 60;
        }

        public void Dispose()
        {
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
        }

        private async Task<Uri> CreateUri(string relativeUrl, params KeyValuePair<string, object>[] queryParams)
        {
            // Awaits the "Server" setup item and joins its Value with the relative path and the
            // query pairs to build an absolute URI.
            return UrlHelper.CreateUri((await SetupDatabase.Current.GetItem("Server")).Value, relativeUrl, queryParams);
        }

        private void SetBasicAuthenticationHeader(string username, string password)
        {
            // Credentials are joined as "user:pass", encoded as UTF-8 and then Base64. For
            // example, "a:b" becomes "YTpi".
            string credentials = username + ":" + password;
            string encodedCredentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));

            // Set on DefaultRequestHeaders, so it goes with every later request of this instance
            // until it is replaced or removed.
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", encodedCredentials);
        }

        private void SetBearerAuthenticationHeader()
        {
            // With no login payload the token is null, and the header then carries only the
            // scheme.
            var token = Security.Authentication.LoginPayload?.Token;
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        }

        private StringContent CreateContent(string body = "")
        {
            // The default empty body still yields content typed application/json.
            return new StringContent(body, Encoding.UTF8, "application/json");
        }

        #region IService

        public async Task<LoginPayload> Login(string username, string password, string domainName = "renritec")
        {
            var uri = await CreateUri("api/login");

            SetBasicAuthenticationHeader(username, password);

            // The domain goes in the JSON body, while the credentials travel in the Authorization
            // header.
            var domain = new DomainModel();
            domain.DomainName = domainName;
            var content = CreateContent(domain.ToJson());

            HttpResponseMessage response = await client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                // Only a success status is parsed. Any other status throws, and Authentication
                // catches that and reports failure.
                return Result.FromJson<LoginPayload>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                throw new Exception("Chyba pri komunikácií so serverom.");
            }
        }

        public async Task<LoginPayload> AutoLogin(string username, string hash, string domainName = "renritec")
        {
            var uri = await CreateUri("api/auto-login");

            // No Authorization header is set here, because the hash and login are sent in the
            // body.
            var body = new AutoLogin
            {
                DomainName = domainName,
                Login = username,
                Hash = hash
            }.ToJson();

            var content = CreateContent(body);

            HttpResponseMessage response = await client.PostAsync(uri, content);

            if (response.IsSuccessStatusCode)
            {
                return Result.FromJson<LoginPayload>(await response.Content.ReadAsStringAsync());
            }
            else
            {
                throw new Exception("Chyba pri komunikácií so serverom.");
            }
        }

        public async Task<UpdateStatus> Update(int version)
        {
            try
            {
                // Update Url
                var uri = await CreateUri($"api/update/{version}");

                // Odpojenie tokenu
                client.DefaultRequestHeaders.Remove("Authorization");

                HttpResponseMessage response = await client.GetAsync(uri);

                if (response.IsSuccessStatusCode)
                {
                    /* WebAPI mi vrátilo Head OK... */

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        string filename = "com.melralin.atom.apk";

                        using (var memoryStream = new MemoryStream())
                        {
                            // Sem posli pole bytov
                            var bytes = await response.Content.ReadAsByteArrayAsync();

                            // The whole response is buffered in memory and handed, under a fixed
                            // file name, to the IFileHelper that DependencyService resolves for
                            // the platform.
                            DependencyService.Get<IFileHelper>().OpenFile(bytes, filename);
                        }

                        return UpdateStatus.Updated;
                    }
                    else
                    {
                        // Chyba updatu
                        return UpdateStatus.None;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached on a non-success status or on any exception, and both are reported as Error.
            return UpdateStatus.Error;
        }

        public Task<bool> GetIsScannedAllAssyMaterialPickinginList()
        {
            throw new NotImplementedException();
        }

        public Task<DiamantResult> AddAllNotScannedAssemblyMaterial()
        {
            throw new NotImplementedException();
        }

        public Task<bool> IsCoverBarcode(string code)
        {
            throw new NotImplementedException();
        }

        #endregion

        public Task<int> GetPartStockQuantity(string partNo, string lotNo)
        {
            throw new NotImplementedException();
        }
    }
}
