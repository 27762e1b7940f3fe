/*
 * Code-behind for a Xamarin.Forms page whose constructor loads the compiled XAML layout and adds
 * no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DevExpress.XamarinForms.Editors;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;

using MiveRex.WinLssInventory.ViewModels;
using MiveRex.WinLssInventory.Helpers;




namespace MiveRex.WinLssInventory.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : ContentPage
    {
        public MainMenuPage()
        {
            // Builds the controls declared in XAML; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
