/*
 * Code-behind for a Xamarin.Forms page whose layout is declared in XAML and compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SystemManagementDevicesPage : ContentPage
    {
        public SystemManagementDevicesPage()
        {
            // Loads the controls declared in the XAML, so it must run before they are used.
            InitializeComponent();
        }
    }
}
