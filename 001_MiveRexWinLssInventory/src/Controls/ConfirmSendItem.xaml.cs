/*
 * Shows one item's details in a tappable view: it fills its labels from static fields when
 * constructed and raises Clicked whenever the view is tapped.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmSendItem : ContentView
    {
        public event EventHandler Clicked;

        /// <summary>
        /// These fields are shared by every instance and read only in the constructor, so they must
        /// be set before each item is created; later changes don't update views already built.
        /// </summary>
        public static string Lot;
        public static string Name;
        public static string Suplement;
        public static string Code;
        public static string SalePrice;
        public static string Quantity;
        public ConfirmSendItem()
        {
            InitializeComponent();

            name.Text = Name;
            suplement.Text = Suplement;
            code.Text = Code;
            lot.Text = Lot;
            count.Text = Quantity;
            quantity.Text = SalePrice;
            
            var tapedRecognizer = new TapGestureRecognizer();
            tapedRecognizer.Tapped += OnTapped;
            this.GestureRecognizers.Add(tapedRecognizer);
        }

        void OnTapped(object sender, EventArgs e)
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
