using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardInventoryItemDetailPage : ContentPage
    {
        /// <summary>
        /// Builds the page's visual tree from its XAML markup through InitializeComponent.
        /// The view model comes from the XAML BindingContext, so this constructor sets nothing.
        /// </summary>
        public StandardInventoryItemDetailPage()
        {
            // Must run first, or the entry field and busy indicator references are null.
            InitializeComponent();
        }
    }
}
