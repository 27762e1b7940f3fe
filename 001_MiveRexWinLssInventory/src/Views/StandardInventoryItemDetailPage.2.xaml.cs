using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.ViewModels;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Views
{
    public partial class StandardInventoryItemDetailPage : ContentPage
    {
        /// <summary>
        /// Builds the page's visual tree from its XAML markup through InitializeComponent.
        /// </summary>
        public StandardInventoryItemDetailPage()
        {
            // Must run first, or the entry field and busy indicator references are null.
            InitializeComponent();
        }
    }
}
