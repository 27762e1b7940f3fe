/*
 * Backs a XAML-defined content view, compiled ahead of time, whose constructor only loads its
 * markup and adds no further behaviour.
 */
namespace MiveRex.WinLssInventory.Controls
{
    using System.Runtime.CompilerServices;
    using DevExpress.XamarinForms.Editors;
    using FontAwesome;
    using MiveRex.WinLssInventory.Helpers;
    using MiveRex.WinLssInventory.Models;
    using Xamarin.CommunityToolkit.Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InventoryItemDetail : ContentView
    {
        public InventoryItemDetail()
        {
            // Builds the visual tree from the compiled XAML, so named elements stay null until
            // this call returns.
            InitializeComponent();
        }
    }
}
