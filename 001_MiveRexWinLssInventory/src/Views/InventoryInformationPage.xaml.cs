/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; the constructor only
 * loads that markup.
 */
using MiveRex.WinLssInventory.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryInformationPage : ContentPage
    {
        public InventoryInformationPage()
        {
            // Builds the page's controls from its XAML, so it must run before any of them are
            // used.
            InitializeComponent();
        }
    }
}
