/*
 * Backs the settings page. Each checkbox property mirrors one ApplicationSettings flag and writes
 * it through in its setter. On appearing, the properties are loaded from ApplicationSettings on
 * the main thread. Going back saves five of the flags as text into setup rows through
 * SetupDatabase and then navigates to the previous page. The camera and scanner properties are two
 * views of one flag and also switch the scanner service, while AppSession's IsPageRedirectedNow
 * flag keeps two back navigations from running at once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Services;
using MiveRex.WinLssInventory.Setup;
using WinLSS.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.ViewModels
{
    public class SystemManagementSettingsViewModel : ViewModelBase
    {
        #region Fields

        private bool _isCheckboxPageHideItemsWithCount0Checked;
        /// <summary>
        /// Backs IsCheckboxGoBackFromDetailsOnKeyboardSubmitInactiveChecked.
        /// </summary>
        private bool _isCheckboxUpdateQuantityWithReturnButtonChecked;
        /// <summary>
        /// Backs IsCheckboxSoundOnScanInactiveChecked.
        /// </summary>
        private bool _isCheckboxPlayScanningSoundChecked;
        private bool _isCheckboxShowOverallCountOfItems;
        private bool _isCameraUsedForScanning;
        /// <summary>
        /// Controls whether the hide-count checkbox can be changed, not whether it is checked.
        /// </summary>
        private bool _isCheckboxHideCountOfAllItemsEnabled;
        private bool _isCheckboxHideCountOfAllItemsChecked;
        private bool _isScannerUsedForScanning;
        #endregion

        #region Public Properties
        
        public AsyncCommand OnGoBackCommand { get; }
        public AsyncCommand PageAppearingCommand { get; }

        #endregion

        public SystemManagementSettingsViewModel()
        {
            try
            {
                PageAppearingCommand = new AsyncCommand(OnPageAppearing);
                OnGoBackCommand = new AsyncCommand(OnGoBack);
            } catch(Exception e)
            {
                Debug.WriteString("[winlss] SystemManagementSettingsViewModel.cs constructor exception " + e.Message + " ");
                Debug.WriteString("[winlss] SystemManagementSettingsViewModel.cs constructor inner exception " + e.InnerException.Message);
            }
        }

        /// <summary>
        /// Every property is assigned here even if its value is unchanged. Each setter writes back
        /// to ApplicationSettings and may call the scanner service, so loading has side effects.
        /// The dispatcher queues this work, so the returned task completes before the values are
        /// set.
        /// </summary>
        public Task OnPageAppearing()
        {
            Shell.Current.Dispatcher.BeginInvokeOnMainThread(() =>
            {
                IsCheckboxPageHideItemsWithCount0Checked = ApplicationSettings.IsHideZeroQuantitytItemsActive;
                IsCheckboxSoundOnScanInactiveChecked = ApplicationSettings.IsSoundOnScanInactive;
                IsCheckboxGoBackFromDetailsOnKeyboardSubmitInactiveChecked = ApplicationSettings.IsGoBackFromDetailsOnKeyboardSubmitInactive;
                IsCheckboxShowOverallCountOfItemsChecked = ApplicationSettings.IsDisplayAllItemsCountsActive;
                // Camera is set first, then scanner to the opposite value. The scanner setter
                // writes back !(!X) = X, so the flag stays as read. With X true only SetCamera is
                // called, and with X false only SetScanner.
                IsCameraUsedForScanning = ApplicationSettings.IsCameraUsedForScanning;
                IsScannerUsedForScanning = !ApplicationSettings.IsCameraUsedForScanning;

                IsCheckboxHideCountOfAllItemsChecked = ApplicationSettings.IsHideCountOfAllItemsActive;
                // The hide-count checkbox can be changed only when IsHideCountOfAllItemsActiveOnly
                // is false.
                IsCheckboxHideCountOfAllItemsEnabled = !ApplicationSettings.IsHideCountOfAllItemsActiveOnly;
            });

            return Task.CompletedTask;
        }

        #region GoBack
        /// <summary>
        /// Runs through OnGoBackCommand. Each flag is saved into its setup row before navigation,
        /// so navigation only happens after all five saves succeed.
        /// </summary>
        public async Task OnGoBack()
        {
            try {
                Debug.WriteString("[winlss] SystemManagementSettingsViewModel.cs OnGoBack");
                // Exchange sets the flag to 1 and returns the old value. An old value of 1 means
                // another redirect is in progress, so this call returns at once without saving or
                // navigating.
                if (Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 1) == 1)
                {
                    Debug.WriteString("[winlss] SystemManagementSettingsViewModel.cs OnGoBack return");
                    return;
                }

                // Each GetItem result is used without a null check, so a missing row throws and
                // skips the later saves; the catch releases IsPageRedirectedNow.
                SetupItem item = null;
                int id = 0;

                item = await SetupDatabase.Current.GetItem("IsSoundOnScanInactive");
                // Booleans are stored in Value as their ToString text, "True" or "False".
                item.Value = ApplicationSettings.IsSoundOnScanInactive.ToString();
                // This is always an update, because a loaded row has a nonzero Id; the logged id
                // is 0 when the update changed no row.
                id = await SetupDatabase.Current.SaveItem(item);
                Debug.WriteString(string.Format("[winlss] SystemManagementSettingsViewModel.cs OnGoBack {0} {1}", "IsSoundOnScanInactive", id));


                item = await SetupDatabase.Current.GetItem("IsHideZeroQuantitytItemsActive");
                item.Value = ApplicationSettings.IsHideZeroQuantitytItemsActive.ToString();
                id = await SetupDatabase.Current.SaveItem(item);
                Debug.WriteString(string.Format("[winlss] SystemManagementSettingsViewModel.cs GoBack {0} {1}", "IsHideZeroQuantitytItemsActive", id));


                item = await SetupDatabase.Current.GetItem("IsGoBackFromDetailsOnKeyboardSubmitInactive");
                item.Value = ApplicationSettings.IsGoBackFromDetailsOnKeyboardSubmitInactive.ToString();
                id = await SetupDatabase.Current.SaveItem(item);
                Debug.WriteString(string.Format("[winlss] SystemManagementSettingsViewModel.cs GoBack {0} {1}", "IsGoBackFromDetailsOnKeyboardSubmitInactive", id));

                item = await SetupDatabase.Current.GetItem("IsDisplayAllItemsCountsActive");
                item.Value = ApplicationSettings.IsDisplayAllItemsCountsActive.ToString();
                id = await SetupDatabase.Current.SaveItem(item);
                Debug.WriteString(string.Format("[winlss] SystemManagementSettingsViewModel.cs GoBack {0} {1}", "IsDisplayAllItemsCountsActive", id));

                item = await SetupDatabase.Current.GetItem("IsHideCountOfAllItemsActive");
                item.Value = ApplicationSettings.IsHideCountOfAllItemsActive.ToString();
                id = await SetupDatabase.Current.SaveItem(item);
                Debug.WriteString(string.Format("[winlss] SystemManagementSettingsViewModel.cs GoBack {0} {1}", "IsHideCountOfAllItemsActive", id));

                // The flag is cleared only after the navigation call returns, so a second tap
                // during this call is ignored.
                NavigationHelper.GoToPageWithoutThreadSafety("..", true);

                Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);
            } catch(Exception e)
            {
                Debug.WriteString("[winlss] SystemManagementSettingsViewModel.cs GoBack " + e.Message);
                Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Each setter in this region runs its write-through on every assignment, even when
        /// SetProperty sees no change.
        /// </summary>
        public bool IsCheckboxPageHideItemsWithCount0Checked
        {
            get => _isCheckboxPageHideItemsWithCount0Checked;
            set
            {
                SetProperty(ref _isCheckboxPageHideItemsWithCount0Checked, value);
                ApplicationSettings.IsHideZeroQuantitytItemsActive = _isCheckboxPageHideItemsWithCount0Checked;
            }
        }

        public bool IsCheckboxGoBackFromDetailsOnKeyboardSubmitInactiveChecked
        {
            get => _isCheckboxUpdateQuantityWithReturnButtonChecked;
            set
            {
                SetProperty(ref _isCheckboxUpdateQuantityWithReturnButtonChecked, value);
                ApplicationSettings.IsGoBackFromDetailsOnKeyboardSubmitInactive = _isCheckboxUpdateQuantityWithReturnButtonChecked;
            }
        }

        public bool IsCheckboxSoundOnScanInactiveChecked
        {
            get => _isCheckboxPlayScanningSoundChecked;
            set
            {
                SetProperty(ref _isCheckboxPlayScanningSoundChecked, value);
                ApplicationSettings.IsSoundOnScanInactive = _isCheckboxPlayScanningSoundChecked;
            }
        }

        public bool IsCheckboxShowOverallCountOfItemsChecked
        {
            get => _isCheckboxShowOverallCountOfItems;
            set
            {
                SetProperty(ref _isCheckboxShowOverallCountOfItems, value);
                ApplicationSettings.IsDisplayAllItemsCountsActive = _isCheckboxShowOverallCountOfItems;
            }
        }

        /// <summary>
        /// True here selects the camera and switches the scanner service to it. False only records
        /// the flag and leaves the switch to IsScannerUsedForScanning's setter.
        /// </summary>
        public bool IsCameraUsedForScanning
        {
            get => _isCameraUsedForScanning;
            set
            {
                SetProperty(ref _isCameraUsedForScanning, value);
                ApplicationSettings.IsCameraUsedForScanning = _isCameraUsedForScanning;
                Debug.WriteString(string.Format("[winlss] SystemManagementSettingsViewModel.cs IsCameraUsedForScanning {0} ", ApplicationSettings.IsCameraUsedForScanning));
                if (ApplicationSettings.IsCameraUsedForScanning)
                {
                    DependencyService.Get<IScannerManagementService>().SetCamera();
                }

            }
        }


        /// <summary>
        /// Changes only whether the checkbox can be used; it writes nothing to ApplicationSettings.
        /// </summary>
        public bool IsCheckboxHideCountOfAllItemsEnabled
        {
            get => _isCheckboxHideCountOfAllItemsEnabled;
            set
            {
                SetProperty(ref _isCheckboxHideCountOfAllItemsEnabled, value);
                Debug.WriteString(string.Format("[winlss] SystemManagementSettingsViewModel.cs _isCheckboxHideCountOfAllItemsEnabled {0} ", _isCheckboxHideCountOfAllItemsEnabled));
            }
        }


        public bool IsCheckboxHideCountOfAllItemsChecked
        {
            get => _isCheckboxHideCountOfAllItemsChecked;
            set
            {
                SetProperty(ref _isCheckboxHideCountOfAllItemsChecked, value);
                ApplicationSettings.IsHideCountOfAllItemsActive = _isCheckboxHideCountOfAllItemsChecked;
                Debug.WriteString(string.Format("[winlss] SystemManagementSettingsViewModel.cs IsHideCountOfAllItemsActive {0} ", ApplicationSettings.IsHideCountOfAllItemsActive));
            }
        }

        /// <summary>
        /// Stores the inverse into IsCameraUsedForScanning, so this property and
        /// IsCameraUsedForScanning must be set as complements; true here calls SetScanner.
        /// </summary>
        public bool IsScannerUsedForScanning
        {
            get => _isScannerUsedForScanning;
            set
            {
                SetProperty(ref _isScannerUsedForScanning, value);
                ApplicationSettings.IsCameraUsedForScanning = !_isScannerUsedForScanning;
                Debug.WriteString(string.Format("[winlss] SystemManagementSettingsViewModel.cs IsCameraUsedForScanning {0} ", ApplicationSettings.IsCameraUsedForScanning));
                if (!ApplicationSettings.IsCameraUsedForScanning)
                {
                    DependencyService.Get<IScannerManagementService>().SetScanner();
                }
            }
        }

        #endregion
    }
}
