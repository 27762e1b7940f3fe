/*
 * Code-behind for a content page whose layout comes entirely from its XAML, compiled at build
 * time.
 */
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginInstructionsCameraPage : Xamarin.Forms.ContentPage
    {
        public LoginInstructionsCameraPage()
        {
            // Builds the controls declared in the XAML; without this call the page would stay
            // empty.
            this.InitializeComponent();
        }
    }
}
