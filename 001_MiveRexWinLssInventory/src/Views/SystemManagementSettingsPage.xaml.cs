/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using MiveRex.WinLssInventory.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SystemManagementSettingsPage : ContentPage
    {
        public SystemManagementSettingsPage()
        {
            // Builds the XAML-defined controls; named elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
