using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.ViewModels;
using System;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickInventorySearchPage : ContentPage
    {        
        public QuickInventorySearchPage()
        {
            // A failure while loading the XAML or in BringToFront is only logged, so the page still opens.
            try
            {               
                // If InitializeComponent throws, the BringToFront call below is skipped and the
                // named controls may stay unassigned.
                InitializeComponent();
                this.searchBarControl1.BringToFront(this);
            }
            catch (Exception ex)
            {
                Debug.WriteString("[winlss] blabla " + ex.Message);
            }
           
            // The null check covers a failed InitializeComponent that left the button unassigned.
            // The button is hidden only when the setting turns camera scanning off, so it stays
            // visible otherwise.
            if (!ApplicationSettings.IsCameraUsedForScanning && goToCameraScanPageButton != null)
                goToCameraScanPageButton.IsVisible = false;            
        }
    }
}
