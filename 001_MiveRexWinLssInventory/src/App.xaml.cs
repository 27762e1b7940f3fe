/*
 * Sets up localization, starts loading the stored language from the setup database without waiting
 * for it, initializes the DevExpress grid, form and editor controls, and shows the shell. Because
 * that load is not awaited, the shell can appear before the saved language is applied.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using MiveRex.WinLssInventory.Setup;
using MiveRex.WinLssInventory.Controls;
using MiveRex.WinLssInventory.Helpers;

namespace MiveRex.WinLssInventory
{
    public partial class App : Application
    {
        public int VersionNumber { get; } = 3;

        public App()
        {
            LocalizationResourceManager.Current.PropertyChanged += (sender, e) =>
            {
                // Whenever the culture changes, number and date formatting stays en-US, and only
                // the resource strings follow the selected language.
                CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                MiveRex.WinLssInventory.Properties.Resources.Culture = LocalizationResourceManager.Current.CurrentCulture;
            };

            LocalizationResourceManager.Current.Init(MiveRex.WinLssInventory.Properties.Resources.ResourceManager);

            InitializeAsync();

            DevExpress.XamarinForms.DataGrid.Initializer.Init();
            DevExpress.XamarinForms.DataForm.Initializer.Init();
            DevExpress.XamarinForms.Editors.Initializer.Init();

            InitializeComponent();

            MainPage = new AppShell();
        }

        private async void InitializeAsync()
        {
            // The database must be initialized before the Language item can be read from it; its
            // result is not checked.
            await InitializeSetupDatabase();
            await InitializeLanguage();
        }

        private async Task<bool> InitializeSetupDatabase()
        {
            return await SetupDatabase.Current.Initialize();
        }

        private async Task<bool> InitializeLanguage()
        {
            try
            {
                var setupItem = await SetupDatabase.Current.GetItem("Language");
                // A missing item or a null value falls back to "sk".
                var cultureName = setupItem?.Value ?? "sk";
                LocalizationResourceManager.Current.CurrentCulture = new CultureInfo(cultureName);
                Debug.WriteString("culture name " + LocalizationResourceManager.Current.CurrentCulture.Name);
                return true;
            }
            catch (Exception)
            {
                // An invalid culture name or a database error leaves the current culture
                // unchanged.
                return false;
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
