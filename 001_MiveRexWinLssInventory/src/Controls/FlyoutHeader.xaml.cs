/*
 * Backs a content view whose layout lives in XAML compiled at build time.
 */
using FontAwesome.Solid;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutHeader : ContentView
    {
        public FlyoutHeader()
        {
            // Creates the child elements declared in XAML, which do not exist before this call.
            InitializeComponent();
        }        
    }
}
