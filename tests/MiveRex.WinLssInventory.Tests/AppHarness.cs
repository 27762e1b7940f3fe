/*
 * Starts a local server and a simulated Android device running the app, for tests to drive by text
 * commands. Start makes a new temporary data folder and server. Launch then resets the app's
 * static fields, points its URLs at the server and starts a device, keeping the first screen it
 * reports. Restart stops only the device and launches again on the same folder and server, so what
 * either side stored survives.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using MiveRex.WinLssInventory.Helpers;
using WinLssServer;

namespace MiveRex.WinLssInventory.Tests
{
    /// <summary>
    /// The server stand-in and the device running the app, as a person starts them. Each start
    /// clears the app's static state first, as a new process would.
    /// </summary>
    public sealed class RunningApp : IDisposable
    {
        /// <summary>
        /// StandardLogin (checkLotExpiration true, operator 1) leads the tests to the standard
        /// inventory, and QuickLogin (false, operator 2) to the quick one.
        /// </summary>
        public const string StandardLogin = "{\"key\":\"op1-5f2c9e7a\",\"checkLotExpiration\":true,\"operatorName\":\"Mária Nováková\",\"lssOperatorId\":1}";
        public const string QuickLogin = "{\"key\":\"op2-b81d44c3\",\"checkLotExpiration\":false,\"operatorName\":\"Ján Kováč\",\"lssOperatorId\":2}";

        public ServerApp Server { get; }
        public AndroidDevice.Device Device { get; private set; }
        public string DataDirectory { get; }
        public string FirstScreen { get; private set; }

        RunningApp(ServerApp server, string dataDirectory)
        {
            Server = server;
            DataDirectory = dataDirectory;
        }

        public static RunningApp Start(bool noEmdk = false)
        {
            // Port 0 is only what is requested; Launch points the app at Server.Address, not at
            // this string.
            var app = new RunningApp(ServerApp.Start("http://127.0.0.1:0"), Directory.CreateTempSubdirectory("winlss-device-").FullName);
            app.Launch(noEmdk);
            return app;
        }

        /// <summary>Stops the device and starts the app again on the same data folder and server.</summary>
        public void Restart(bool noEmdk = false)
        {
            Device.Stop();
            Launch(noEmdk);
        }

        void Launch(bool noEmdk)
        {
            ClearAppStatics();
            ApplicationSettings.URL = Server.Address;
            ApplicationSettings.UpdateURL = Server.Address;
            Device = new AndroidDevice.Device();
            FirstScreen = Device.Start(DataDirectory, noEmdk);
        }

        public string Run(string command) => Device.Run(command);

        public string Login(string qrCode = StandardLogin) => Run("scan QRCODE " + qrCode);

        static void ClearAppStatics()
        {
            var assemblies = new[] { typeof(ApplicationSettings).Assembly, typeof(MiveRex.WinLssInventory.Droid.MainActivity).Assembly };
            // Open generic type definitions are skipped, since their static fields cannot be set
            // through reflection.
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsGenericTypeDefinition))
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Readonly and const fields keep their values; every other static field
                    // becomes zero, false or null.
                    if (!field.IsInitOnly && !field.IsLiteral)
                        field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
                }
            }
            // Initialised where they are declared, as a new process has them.
            StandardInventoryItemDetailCache.GTINs = new System.Collections.Generic.List<string>();
            QuickInventoryItemDetailCache.GTINs = new System.Collections.Generic.List<string>();
        }

        public void Dispose()
        {
            Device?.Stop();
            Server.Dispose();
        }
    }
}
