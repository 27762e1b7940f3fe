using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MiveRex.WinLssInventory.Controls
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchBarControl : ContentView
    {
        public Entry SearchEntry { get; set; }
        public CollectionView CollectionViewPublic { get; set; }

        /// <summary>
        /// _parentPage that hosts the SearchBarControl
        /// </summary>
        ContentPage _ParentPage { get; set; }

        /// <summary>
        /// Adding the SearchBarControl control into the page layout so it will be above the other controls
        /// </summary>
        /// <param name="parentPage"></param>
        public void BringToFront(ContentPage parentPage)
        {
            // Only the grid held in the page's private instance field named "rootGrid1" is used; a
            // page without that field leaves the z-order unchanged and only logs a message.
            _ParentPage = parentPage;
            // Obtiene el tipo de la clase en tiempo de ejecución
            Type pageType = Type.GetType(_ParentPage.GetType().FullName);

            // Obtiene el campo privado de la página
            FieldInfo rootGridField = pageType.GetField("rootGrid1", BindingFlags.NonPublic | BindingFlags.Instance);

            // GetField returns null when the field is missing or renamed, so the cast and
            // RaiseChild run only when the lookup succeeds.
            if (rootGridField != null)
            {
                // Obtiene el valor del campo en la instancia de la página
                Grid rootGrid1 = (Grid)rootGridField.GetValue(_ParentPage);

                //the RaiseChild brings this control to the front of the page's root grid, so it is drawn above the other controls
                rootGrid1.RaiseChild(this);

                Console.WriteLine("Accessed the private Grid field successfully.");
            }
            else
            {
                Console.WriteLine("Field 'rootGrid1' not found.");
            }
        }



        /// <summary>
        /// Constructor SearchBarControl
        /// </summary>
        public SearchBarControl()
        {
            try
            {
                // InitializeComponent builds the XAML tree; entry1 and collectionViewSuggestions1
                // are null until it has run.
                InitializeComponent();

                SearchEntry = entry1;

            }
            catch (Exception ex)
            {
                MiveRex.WinLssInventory.Helpers.Debug.WriteString("[winlss] " + ex.Message + " blabla " + ex.Message);
            }
        }

        /// <summary>
        /// ItemsSourceSuggestions
        /// </summary>
        public IEnumerable<object> ItemsSourceSuggestions
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceSuggestionsProperty); }
            set { SetValue(ItemsSourceSuggestionsProperty, value); }
        }

        /// <summary>
        /// ItemsSource de Suggestions Binaded Property
        /// </summary>
        public static readonly BindableProperty ItemsSourceSuggestionsProperty =
            BindableProperty.Create(nameof(ItemsSourceSuggestions), typeof(IEnumerable<object>), typeof(SearchBarControl), null, BindingMode.TwoWay, null, OnItemsSourceChanged, null, null, null);

        /// <summary>
        /// Runs whenever a new suggestion source is bound; it points the XAML CollectionView at
        /// that source and exposes the same view through CollectionViewPublic and
        /// SuggestionsCollectionView.
        /// </summary>
        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SearchBarControl control)
            {
                control.ItemsSourceSuggestions = (IEnumerable<object>)newValue;
                control.CollectionViewPublic = control.collectionViewSuggestions1;
                // The XAML list starts with HeightRequest 0, so setting ItemsSource alone does not
                // make suggestions visible.
                control.CollectionViewPublic.ItemsSource = control.ItemsSourceSuggestions;
                control.SuggestionsCollectionView = control.CollectionViewPublic;
            }
        }

        /// <summary>
        /// SuggestionsCollectionView
        /// </summary>
        public CollectionView SuggestionsCollectionView
        {
            // TwoWay binding lets a view model bound here receive the internal suggestions
            // CollectionView once a source has been set.
            get { return (CollectionView)GetValue(SuggestionsCollectionViewProperty); }
            set { SetValue(SuggestionsCollectionViewProperty, value); }
        }

        public static readonly BindableProperty SuggestionsCollectionViewProperty =
            BindableProperty.Create(nameof(SuggestionsCollectionView), typeof(CollectionView), typeof(SearchBarControl), null, BindingMode.TwoWay, null, OnCollectionViewPropertyChanged);

        private static void OnCollectionViewPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null value is ignored here, so clearing the binding leaves the property null
            // without touching the inner list.
            if (bindable is SearchBarControl control && newValue != null)
            {
                control.SuggestionsCollectionView = (CollectionView)newValue;
            }
        }
    }
}
