/*
 * Xamarin.Forms page code-behind with no logic of its own; its layout comes from compiled XAML.
 */
using MiveRex.WinLssInventory.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginScannerPage : ContentPage
    {
        public LoginScannerPage()
        {
            // Builds the XAML-defined controls, so it must run before any code uses them.
            InitializeComponent();
        }
    }
}
