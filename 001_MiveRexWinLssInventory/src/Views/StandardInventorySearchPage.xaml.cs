/*
 * Builds the search page from its XAML, lets construction continue if that setup throws, and hides
 * the camera-scan button unless settings turn on camera scanning.
 */
using System;
using MiveRex.WinLssInventory.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardInventorySearchPage : ContentPage
    {
        public StandardInventorySearchPage()
        {
            try
            {
                InitializeComponent();
                searchBarControl1.BringToFront(this);
            }
            catch (Exception ex)
            {
                Debug.WriteString("[winlss] blabla " + ex.Message);
            }
            // If InitializeComponent threw, the button field can still be null, so this check
            // keeps the constructor from throwing after the catch.
            if (!ApplicationSettings.IsCameraUsedForScanning && goToCameraScanPageButton != null)
                goToCameraScanPageButton.IsVisible = false;
        }
    }
}
