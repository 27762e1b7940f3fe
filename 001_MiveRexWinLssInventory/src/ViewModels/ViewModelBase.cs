/*
 * Base class for view models with bindable title, text and busy-state properties. Each setter goes
 * through ObservableObject.SetProperty, so bound views are notified of changes. IsBusy and
 * IsNotBusy are kept as opposites of each other.
 */
using Xamarin.CommunityToolkit.ObjectModel;

namespace MiveRex.WinLssInventory.ViewModels
{
    public class ViewModelBase : ObservableObject
    {
        private string title = string.Empty;
        private string subtitle = string.Empty;
        private string icon = string.Empty;
        private bool isNotBusy = true;
        private bool canLoadMore = true;
        private string header = string.Empty;
        private string footer = string.Empty;

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public string Subtitle
        {
            get => subtitle;
            set => SetProperty(ref subtitle, value);
        }

        public string Icon
        {
            get => icon;
            set => SetProperty(ref icon, value);
        }

        bool isBusy;

        /// <summary>
        /// Setting IsBusy updates IsNotBusy and the other way round. The loop ends because
        /// SetProperty returns false for an unchanged value. For example, IsBusy = true flips
        /// isBusy and sets IsNotBusy = false, which sets IsBusy = true again; that changes nothing,
        /// so it stops.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                if (SetProperty(ref isBusy, value))
                {
                    IsNotBusy = !isBusy;
                }
            }
        }

        public bool IsNotBusy
        {
            get => isNotBusy;
            set
            {
                if (SetProperty(ref isNotBusy, value))
                {
                    IsBusy = !isNotBusy;
                }
            }
        }

        public bool CanLoadMore
        {
            get => canLoadMore;
            set => SetProperty(ref canLoadMore, value);
        }

        public string Header
        {
            get => header;
            set => SetProperty(ref header, value);
        }

        public string Footer
        {
            get => footer;
            set => SetProperty(ref footer, value);
        }
    }
}
