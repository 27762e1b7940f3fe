/*
 * Code-behind for a reusable content view whose layout is compiled from its paired XAML.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryItem : ContentView
    {
        public InventoryItem()
        {
            // Builds the XAML layout, so named child elements exist only after this call.
            InitializeComponent();
        }
    }
}
