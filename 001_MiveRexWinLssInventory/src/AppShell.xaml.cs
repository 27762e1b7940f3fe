/*
 * Sets up the app's Shell navigation: it registers the routes for pages opened by name, exposes
 * two-way bindable properties for the login state, the username and two selection flags, and sets
 * itself as its own binding context. It then picks the start page from
 * ApplicationSettings.IsCameraUsedForScanning. That page is wrapped in a single "Home" flyout item
 * and made current.
 */
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Xamarin.Forms.Shell
    {
        /// <summary>
        /// Defaults to false; two-way binding lets XAML bound to the shell write the value back,
        /// and each change runs IsLogged_PropertyChanged.
        /// </summary>
        public static readonly BindableProperty IsLoggedProperty =
            BindableProperty.Create("IsLogged", typeof(bool), typeof(AppShell), false, BindingMode.TwoWay, propertyChanged: IsLogged_PropertyChanged);

        /// <summary>
        /// Wrapper over the bindable store; bindings call GetValue and SetValue directly, so logic
        /// placed in this getter or setter would be skipped by them.
        /// </summary>
        public bool IsLogged
        {
            get { return (bool)GetValue(IsLoggedProperty); }
            set { SetValue(IsLoggedProperty, value); }
        }

        /// <summary>
        /// Holds "user" until a binding or caller sets a real name.
        /// </summary>
        public static readonly BindableProperty UsernameProperty =
            BindableProperty.Create("Username", typeof(string), typeof(AppShell), "user", BindingMode.TwoWay, propertyChanged: Username_PropertyChanged);

        public string Username
        {
            get { return (string)GetValue(UsernameProperty); }
            set { SetValue(UsernameProperty, value); }
        }

        /// <summary>
        /// Two-way flag, false by default; a change runs IsMobisSelected_PropertyChanged.
        /// </summary>
        public static readonly BindableProperty IsMobisSelectedProperty =
            BindableProperty.Create("IsMobisSelected", typeof(bool), typeof(AppShell), false, BindingMode.TwoWay, propertyChanged: IsMobisSelected_PropertyChanged);

        public bool IsMobisSelected
        {
            get { return (bool)GetValue(IsMobisSelectedProperty); }
            set { SetValue(IsMobisSelectedProperty, value); }
        }

        /// <summary>
        /// Two-way flag, false by default; a change runs IsUnbalanceSelected_PropertyChanged.
        /// </summary>
        public static readonly BindableProperty IsUnbalanceSelectedProperty =
            BindableProperty.Create("IsUnbalanceSelected", typeof(bool), typeof(AppShell), false, BindingMode.TwoWay, propertyChanged: IsUnbalanceSelected_PropertyChanged);

        public bool IsUnbalanceSelected
        {
            get { return (bool)GetValue(IsUnbalanceSelectedProperty); }
            set { SetValue(IsUnbalanceSelectedProperty, value); }
        }

        /// <summary>
        /// Static callback, so the changed AppShell arrives as bindable; the cast cannot fail
        /// because the property is declared as bool.
        /// </summary>
        private static void IsLogged_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            bool isLoggedIn = (bool)newValue;
        }

        private static void Username_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
        }

        private static void IsMobisSelected_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            bool mobis = (bool)newValue;
        }

        private static void IsUnbalanceSelected_PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            bool isUnbalance = (bool)newValue;
        }

        /// <summary>
        /// Steps run in order: the XAML loads first, then the routes are registered, then the
        /// binding context is set, then the start item is built.
        /// </summary>
        public AppShell()
        {
            InitializeComponent();

            // Set up the routing rules for moving around the app.
            Routing.RegisterRoute(nameof(LoginCameraPage), typeof(LoginCameraPage));
            // Registered names let Shell navigation such as GoToAsync(nameof(CameraItemScanPage))
            // push these pages onto the stack.
            Routing.RegisterRoute(nameof(CameraItemScanPage), typeof(CameraItemScanPage));
            Routing.RegisterRoute(nameof(StandardInventorySearchPage), typeof(StandardInventorySearchPage));
            Routing.RegisterRoute(nameof(MainMenuPage), typeof(MainMenuPage));
            Routing.RegisterRoute(nameof(ReviewDosagePage), typeof(ReviewDosagePage));
            Routing.RegisterRoute(nameof(StandardInventoryItemDetailPage), typeof(StandardInventoryItemDetailPage));
            Routing.RegisterRoute(nameof(QuickInventoryItemDetailPage), typeof(QuickInventoryItemDetailPage));
            Routing.RegisterRoute(nameof(ReviewDosageItemDetailPage), typeof(ReviewDosageItemDetailPage));
            Routing.RegisterRoute(nameof(SystemManagementSettingsPage), typeof(SystemManagementSettingsPage));
            Routing.RegisterRoute(nameof(SystemManagementDevicesPage), typeof(SystemManagementDevicesPage));
            Routing.RegisterRoute(nameof(QuickInventorySearchPage), typeof(QuickInventorySearchPage));
            Routing.RegisterRoute(nameof(InventoryInformationPage), typeof(InventoryInformationPage));
            // LoginInstructionsCameraPage, like LoginScannerPage below, is reached only as a shell
            // item's route, so it is not registered here.

            this.BindingContext = this;

            // Set up the items to be visible in the initial app configuration.
            if (ApplicationSettings.IsCameraUsedForScanning)
            {
                // Camera scanning starts at the camera login instructions page.
                var flyoutItem = new FlyoutItem
                {
                    Title = "Home"
                };

                // The DataTemplate creates the page only when it is shown; hiding it from the
                // flyout keeps the menu from listing the login screen.
                ShellContent shellContent = new ShellContent()
                {
                    ContentTemplate = new DataTemplate(typeof(LoginInstructionsCameraPage)),
                    FlyoutItemIsVisible = false,
                    Route = nameof(LoginInstructionsCameraPage)
                };

                flyoutItem.Items.Add(shellContent);

                // The item is added to the shell before it becomes CurrentItem, so the login page
                // appears at startup.
                Items.Add(flyoutItem);
                CurrentItem = flyoutItem;
            }
            else
            {
                // Scanner branch: same structure as the camera branch, but the start page is
                // LoginScannerPage.
                var flyoutItem = new FlyoutItem
                {
                    Title = "Home"
                };

                // This differs from the camera branch only in page type and route name.
                ShellContent shellContent = new ShellContent()
                {
                    ContentTemplate = new DataTemplate(typeof(LoginScannerPage)),
                    FlyoutItemIsVisible = false,
                    Route = nameof(LoginScannerPage)
                };

                flyoutItem.Items.Add(shellContent);

                // The item is added first, then made current, so startup shows the scanner login
                // page.
                Items.Add(flyoutItem);
                CurrentItem = flyoutItem;
            }
        }
    }
}
