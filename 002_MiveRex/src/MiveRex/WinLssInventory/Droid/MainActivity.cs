/*
 * Android entry activity that hosts the Forms app and owns the shared scanner. OnCreate chooses
 * camera-only scanning when the EMDK service package is missing, initializes the platform
 * libraries and loads the App, then waits for the setup database to signal Initialized. That
 * handler seeds missing settings, reads them into ApplicationSettings, creates the camera or Zebra
 * scanner and opens its reader. OnPause closes the reader and OnResume sets it up again. The
 * static Scanner and thisInstance fields are shared with ScannerManagement and KeyboardHelper.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MiveRex.WinLssInventory.Droid;
using MiveRex.WinLssInventory.Droid.Native;
using MiveRex.WinLssInventory.Droid.Scanners;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Services;
using MiveRex.WinLssInventory.Setup;
using Symbol.XamarinEMDK;
using Xamarin.Forms;
using ZXing.Net.Mobile.Android;

namespace MiveRex.WinLssInventory.Droid
{
    /// <summary>
    /// Because these configuration changes are declared as handled, Android does not recreate the
    /// activity when, for example, the screen rotates.
    /// </summary>
    [Activity(Label = "MiveRex.WinLssInventory.Android", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity, EMDKManager.IEMDKListener
    {
        /// <summary>
        /// Shared with ScannerManagement, which replaces it; it stays null until the database
        /// Initialized handler has run.
        /// </summary>
        public static VirtualScanner Scanner;
        /// <summary>
        /// Set by OnPause once the reader is closed; OnResume reopens the reader only while it is
        /// true.
        /// </summary>
        bool isScannerPaused = false;
        /// <summary>
        /// Assigned only in the database Initialized handler, after the scanner's Init, so it is
        /// null before that point.
        /// </summary>
        public static MainActivity thisInstance;

        public MainActivity()
        {
            // Logging is switched off in the constructor, before OnCreate writes its first log
            // line.
            Helpers.Debug.IsLoggingEnabled = false;
            Helpers.Debug.IsRemoteLoggingEnabled = false;
        }
        /// <summary>
        /// Returns true when GetPackageInfo finds the package and false on NameNotFoundException;
        /// any other exception is rethrown.
        /// </summary>
        private bool IsPackageInstalled(string packageName)
        {
            try
            {
                Android.Content.Context context = Android.App.Application.Context;
                PackageInfo info = context.PackageManager.GetPackageInfo(packageName, 0);
                return true;
            }
            catch (Exception e)
            {
                if (e is PackageManager.NameNotFoundException)
                {
                    return false;
                }
                else
                {
                    // A rethrown error reaches the catch in OnCreate, which logs it and skips the
                    // rest of startup.
                    throw;
                }
            }
        }
        /// <summary>
        /// Runs when the setup database raises Initialized; being async void, any exception thrown
        /// here is not caught by OnCreate.
        /// </summary>
        private async void OnSetupDatabaseInitialize(object sender, EventArgs e)
        {
            // Settings are loaded from the database before the scanner is created and opened.
            await LoadSavedDataFromSQLite();

            // Set in OnCreate when the EMDK service package is not installed.
            if (ApplicationSettings.OnlyCameraAvailableForScanning)
            {
                Type t = Type.GetType("MiveRex.WinLssInventory.Droid.Scanners.CameraScanner");
                Scanner = (MiveRex.WinLssInventory.Droid.Scanners.CameraScanner)Activator.CreateInstance(t);
            }
            else
            {
                Type t = Type.GetType("MiveRex.WinLssInventory.Droid.Scanners.ZebraScanner");
                Scanner = (MiveRex.WinLssInventory.Droid.Scanners.ZebraScanner)Activator.CreateInstance(t);
            }

            // Init receives this activity directly, because thisInstance is assigned only on the
            // next line.
            await Scanner.Init(this);
            thisInstance = this;

            // Same Use, open and enable sequence that OnResume and ScannerManagement repeat.
            Scanner.Use(null);
            await Scanner.OpenReaderAsync();
            await Scanner.EnableReaderAsync(false);
        }
        /// <summary>
        /// Scanning flags are set before base.OnCreate and before App is constructed, and the
        /// platform libraries are initialized before LoadApplication.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                ApplicationSettings.IsDeveloperBuild = false;

                // Devices without the EMDK service can scan only with the camera, so both camera
                // flags are set.
                if (!IsPackageInstalled("com.symbol.emdk.emdkservice"))
                {
                    ApplicationSettings.IsCameraUsedForScanning = true;
                    ApplicationSettings.OnlyCameraAvailableForScanning = true;
                }
                Helpers.Debug.WriteString($"[winlss] MainActivity.cs OnCreate ApplicationSettings.IsCameraUsedForScanning {ApplicationSettings.IsCameraUsedForScanning}");
                base.OnCreate(savedInstanceState);

                // Passes this activity and a file provider authority string to the AutoUpdate
                // helper before Forms starts.
                MiveRex.WinLssInventory.Droid.Native.AutoUpdate.Init(this, "com.miverex.winlssinventory.fileProvider");

                Xamarin.Essentials.Platform.Init(this, savedInstanceState);
                global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
                this.LoadApplication(new App());

                // The DependencyService lookup runs after Forms.Init and LoadApplication have set
                // Forms up.
                DependencyService.Get<IDisplayRotationService>().ForcePortrait();

                // Scanner creation is deferred to OnSetupDatabaseInitialize, so Scanner stays null
                // until the database signals Initialized.
                SetupDatabase.Current.Initialized += OnSetupDatabaseInitialize;

            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString($"[winlss] MainActivity.cs OnCreate exception: {e.Message}");
            }
        }

        /// <summary>
        /// Works in two phases: each of the five settings missing from the database is saved with
        /// its current ApplicationSettings value as text, then all five are read back into
        /// ApplicationSettings. For example, on an empty database with IsSoundOnScanInactive false,
        /// "False" is stored and read back as false.
        /// </summary>
        async Task LoadSavedDataFromSQLite()
        {
            SetupItem item = await SetupDatabase.Current.GetItem("IsGoBackFromDetailsOnKeyboardSubmitInactive");
            if (item == null)
            {
                // DataType holds the type's full name, "System.String", even though the value text
                // comes from a bool.
                item = new SetupItem
                {
                    Name = "IsGoBackFromDetailsOnKeyboardSubmitInactive",
                    Value = ApplicationSettings.IsGoBackFromDetailsOnKeyboardSubmitInactive.ToString(),
                    DataType = typeof(string).ToString(),
                    Visibility = (int)SetupVisibility.Public
                };
                Helpers.Debug.WriteString($"[winlss] LoadSavedDataFromSQLite item.Name, item.Value {item.Name} {item.Value}");
                await SetupDatabase.Current.SaveItem(item);
            }

            // insert some default settings
            SetupItem item1 = await SetupDatabase.Current.GetItem("IsSoundOnScanInactive");
            if (item1 == null)
            {
                item1 = new SetupItem
                {
                    Name = "IsSoundOnScanInactive",
                    Value = ApplicationSettings.IsSoundOnScanInactive.ToString(),
                    DataType = typeof(string).ToString(),
                    Visibility = (int)SetupVisibility.Public
                };
                Helpers.Debug.WriteString($"[winlss] MainActivity.cs LoadSavedDataFromSQLite item1.Name, item1.Value {item1.Name} {item1.Value}");
                await SetupDatabase.Current.SaveItem(item1);
            }

            SetupItem item2 = await SetupDatabase.Current.GetItem("IsHideZeroQuantitytItemsActive");
            if (item2 == null)
            {
                item2 = new SetupItem
                {
                    Name = "IsHideZeroQuantitytItemsActive",
                    Value = ApplicationSettings.IsHideZeroQuantitytItemsActive.ToString(),
                    DataType = typeof(string).ToString(),
                    Visibility = (int)SetupVisibility.Public
                };
                Helpers.Debug.WriteString($"[winlss] MainActivity.cs LoadSavedDataFromSQLite item1.Name, item1.Value {item2.Name} {item2.Value}");
                await SetupDatabase.Current.SaveItem(item2);
            }

            SetupItem item3 = await SetupDatabase.Current.GetItem("IsDisplayAllItemsCountsActive");
            if (item3 == null)
            {
                item3 = new SetupItem
                {
                    Name = "IsDisplayAllItemsCountsActive",
                    Value = ApplicationSettings.IsDisplayAllItemsCountsActive.ToString(),
                    DataType = typeof(string).ToString(),
                    Visibility = (int)SetupVisibility.Public
                };
                Helpers.Debug.WriteString($"[winlss] MainActivity.cs LoadSavedDataFromSQLite item1.Name, item1.Value {item3.Name} {item3.Value}");
                await SetupDatabase.Current.SaveItem(item3);
            }

            SetupItem item4 = await SetupDatabase.Current.GetItem("IsHideCountOfAllItemsActive");
            if (item4 == null)
            {
                item4 = new SetupItem
                {
                    Name = "IsHideCountOfAllItemsActive",
                    Value = ApplicationSettings.IsHideCountOfAllItemsActive.ToString(),
                    DataType = typeof(string).ToString(),
                    Visibility = (int)SetupVisibility.Public
                };
                Helpers.Debug.WriteString($"[winlss] MainActivity.cs LoadSavedDataFromSQLite item1.Name, item1.Value {item4.Name} {item4.Value}");
                await SetupDatabase.Current.SaveItem(item4);
            }

            // read values
            SetupItem item5 = await SetupDatabase.Current.GetItem("IsSoundOnScanInactive");
            // bool.ToString yields "True" or "False"; only the exact text "True" gives true, so
            // "true" or any other text gives false.
            ApplicationSettings.IsSoundOnScanInactive = (item5.Value == "True");

            SetupItem item6 = await SetupDatabase.Current.GetItem("IsHideZeroQuantitytItemsActive");
            ApplicationSettings.IsHideZeroQuantitytItemsActive = (item6.Value == "True");

            SetupItem item7 = await SetupDatabase.Current.GetItem("IsGoBackFromDetailsOnKeyboardSubmitInactive");
            ApplicationSettings.IsGoBackFromDetailsOnKeyboardSubmitInactive = (item7.Value == "True");

            SetupItem item8 = await SetupDatabase.Current.GetItem("IsDisplayAllItemsCountsActive");
            ApplicationSettings.IsDisplayAllItemsCountsActive = (item8.Value == "True");

            SetupItem item9 = await SetupDatabase.Current.GetItem("IsHideCountOfAllItemsActive");
            ApplicationSettings.IsHideCountOfAllItemsActive = (item9.Value == "True");

            // The device id is never seeded above, so it is copied into the session only when it
            // is already stored.
            SetupItem item10 = await SetupDatabase.Current.GetItem("WinLssDeviceId");
            if (item10 != null)
            {
                WinLSS.Helpers.AppSession.Instance.WinLssDeviceIdSaved = item10.Value;
                Helpers.Debug.WriteString($"[winlss] MainActivity.cs  LoadSavedDataFromSQLite WinLssDeviceId value {item10.Value}");
            }
            else
            {
                Helpers.Debug.WriteString($"[winlss] MainActivity.cs LoadSavedDataFromSQLite WinLssDeviceId not in db");
            }

            Helpers.Debug.WriteString($"[winlss] MainActivity.cs LoadSavedDataFromSQLite IsSoundOnScanInactive {ApplicationSettings.IsSoundOnScanInactive}");
            Helpers.Debug.WriteString($"[winlss] MainActivity.cs LoadSavedDataFromSQLite IsHideZeroQuantitytItemsActive {ApplicationSettings.IsHideZeroQuantitytItemsActive}");
            Helpers.Debug.WriteString($"[winlss] MainActivity.cs LoadSavedDataFromSQLite IsGoBackFromDetailsOnKeyboardSubmitInactive {ApplicationSettings.IsGoBackFromDetailsOnKeyboardSubmitInactive}");
            Helpers.Debug.WriteString($"[winlss] MainActivity.cs LoadSavedDataFromSQLite IsDisplayAllItemsCountsActive {ApplicationSettings.IsDisplayAllItemsCountsActive}");
            Helpers.Debug.WriteString($"[winlss] MainActivity.cs LoadSavedDataFromSQLite IsHideCountOfAllItemsActive {ApplicationSettings.IsHideCountOfAllItemsActive}");

            }

        /// <summary>
        /// Forwards permission results to Xamarin.Essentials and the ZXing handler before the base
        /// class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// The pause flag is set even when no scanner exists yet, but if closing the reader throws,
        /// it stays false and OnResume will not reopen the reader.
        /// </summary>
        protected override async void OnPause()
        {
            base.OnPause();
            try
            {
                Helpers.Debug.WriteString($"[winlss] MainActivity.cs OnPause");
                if (Scanner != null)
                    await Scanner.CloseReaderAsync();
                isScannerPaused = true;
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString($"[winlss] MainActivity.cs OnPause Exception {e.Message}");
            }
        }

        /// <summary>
        /// Runs the full Init, Use, open and enable sequence again, because OnPause closed the
        /// reader.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            try
            {
                if (Scanner != null && isScannerPaused)
                {
                    await Scanner.Init(this);
                    Scanner.Use(null);
                    await Scanner.OpenReaderAsync();
                    await Scanner.EnableReaderAsync(false);
                    isScannerPaused = false;
                }
            }
            catch (Exception e)
            {
                // The pause flag stays set, so the next resume sets the reader up again.
                Helpers.Debug.WriteString($"[winlss] MainActivity.cs OnResume Exception {e.Message}");
            }
        }

        /// <summary>
        /// Back is passed on only when the Forms navigation stack holds more than one page; with a
        /// count of 1, the press is ignored and the activity stays open.
        /// </summary>
        public override void OnBackPressed()
        {
            if (Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
            {
                base.OnBackPressed();
            }
        }

        /// <summary>
        /// The EMDK listener callbacks are implemented with empty bodies.
        /// </summary>
        void EMDKManager.IEMDKListener.OnClosed()
        {
        }

        void EMDKManager.IEMDKListener.OnOpened(EMDKManager p0)
        {
        }
    }
}
