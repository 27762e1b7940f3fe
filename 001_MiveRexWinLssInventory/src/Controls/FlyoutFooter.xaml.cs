/*
 * Backs a content view whose layout lives in compiled XAML, built when the constructor calls
 * InitializeComponent.
 */
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FlyoutFooter : ContentView
    {
        public FlyoutFooter()
        {
            InitializeComponent();
        }
    }
}
