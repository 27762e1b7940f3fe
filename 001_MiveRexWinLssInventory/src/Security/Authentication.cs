/*
 * Holds the app-wide login state in static properties and fills it through DiamantService. Verify
 * logs in with username and password, and VerifyHash logs in with a stored hash. Both clear
 * IsAuthenticated first, set LoginPayload, IsAuthenticated and Domain only when the server returns
 * a payload, and dispose their service instance whatever happens. Loggout clears all three.
 * DiamantService reads the token from LoginPayload when it builds a bearer header.
 */
using System;
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Enums;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.Services;
using MiveRex.WinLssInventory.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Security
{
    public static class Authentication
    {
        public static bool IsAuthenticated { get; private set; }

        /// <summary>
        /// Returns "user" while no payload is held, otherwise the Login of the current payload.
        /// </summary>
        public static string Username
        {
            get
            {
                if (LoginPayload == null)
                    return "user";

                return LoginPayload.Login;
            }
        }

        public static LoginPayload LoginPayload { get; private set; }

        public static string Domain { get; private set; }

        public static async Task<bool> Verify(string username, string password, string domainName = "renritec")
        {
            // Cleared before the call so that a failed or throwing attempt reports false, even
            // after an earlier success.
            IsAuthenticated = false;

            var service = new DiamantService();

            try
            {
                var result = await service.Login(username, password, domainName: domainName);

                if (result != null)
                {
                    LoginPayload = result;

                    IsAuthenticated = true;
                    Domain = domainName;
                }
            }
            catch (Exception)
            {
                // A thrown error clears the payload, while a null result leaves the earlier
                // payload and Domain as they were.
                LoginPayload = null;
            }
            finally
            {
                // Disposed in finally so that the HTTP client is released on success and on
                // failure alike.
                service.Dispose();
                service = null;
            }

            return IsAuthenticated;
        }

        public static async Task<bool> VerifyHash(string username, string hash, string domainName = "renritec")
        {
            IsAuthenticated = false;

            var service = new DiamantService();

            try
            {
                var result = await service.AutoLogin(username, hash, domainName: domainName);

                if (result != null)
                {
                    LoginPayload = result;

                    IsAuthenticated = true;
                    Domain = domainName;
                }
            }
            catch (Exception)
            {
                LoginPayload = null;
            }
            finally
            {
                service.Dispose();
                service = null;
            }

            return IsAuthenticated;
        }

        /// <summary>
        /// Nothing here is awaited, so the method completes synchronously. Domain becomes an empty
        /// string rather than null.
        /// </summary>
        public static async Task Loggout()
        {
            /* Odhlásiť! */
            LoginPayload = null;
            IsAuthenticated = false;
            Domain = string.Empty;
        }
    }
}
