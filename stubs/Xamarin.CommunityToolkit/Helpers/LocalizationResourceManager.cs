// Stand-in for Xamarin.CommunityToolkit.Helpers.LocalizationResourceManager: resource texts for a selectable culture.
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace Xamarin.CommunityToolkit.Helpers
{
    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        ResourceManager resourceManager;
        CultureInfo currentCulture = CultureInfo.CurrentUICulture;

        public static LocalizationResourceManager Current { get; } = new LocalizationResourceManager();

        public event PropertyChangedEventHandler PropertyChanged;

        // Bindings to the indexer (see TranslateExtension) read their text here.
        public string this[string text] => resourceManager.GetString(text, currentCulture);

        // Setting it raises PropertyChanged for all properties, so every translated text refreshes.
        public CultureInfo CurrentCulture
        {
            get => currentCulture;
            set
            {
                currentCulture = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
            }
        }

        public void Init(ResourceManager resource)
        {
            resourceManager = resource;
        }
    }
}
