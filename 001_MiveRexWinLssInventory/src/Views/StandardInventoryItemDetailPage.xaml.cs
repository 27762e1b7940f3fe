using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardInventoryItemDetailPage : ContentPage
    {
        /// <summary>
        /// The view model comes from the XAML BindingContext, so this constructor sets nothing.
        /// </summary>
        public StandardInventoryItemDetailPage()
        {
            InitializeComponent();
        }
    }
}
