/*
 * Backs a page that lists the current dosage's items from the server, filters them by name, opens
 * a detail page for one item and closes the dosage after confirmation. Each appearance clears the
 * list and the filter snapshot, shows a spinner and loads items from GET "dosage". Each server
 * item becomes a display model with a formatted price, code and expiry, plus a JSON copy of the
 * server item for the detail page. Search text changes run FilterItems, which takes a snapshot of
 * the full list on its first call and afterwards restores from it before removing names that don't
 * match. CloseDosage asks twice on the main thread and only after two accepts sends PUT
 * "dosage/close" and navigates back.
 */
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.JsonTemplates;
using MiveRex.WinLssInventory.Properties;
using MiveRex.WinLssInventory.Models;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WinLSS.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.ViewModels
{
    class ReviewDosageViewModel : ViewModelBase
    {
        #region Constructor

        /// <summary>
        /// Backing field for StackLayoutSpinningIconVisibility, true only while OnPageAppearing is
        /// loading or until the page disappears.
        /// </summary>
        private bool _stackLayoutSpinningIconVisibility;
        public ObservableCollection<InventoryItemModel> InventoryItems { get; }

        public AsyncCommand PageAppearingCommand { get; }
        public AsyncCommand PageDisappearingCommand { get; }
        public AsyncCommand SendDataBatchCommand { get; }
        public AsyncCommand OnSearchButtonClickedCommand { get; }
        public AsyncCommand<InventoryItemModel> OnPressedCommand { get; }
        public AsyncCommand<InventoryItemModel> OnReleasedCommand { get; }
        public AsyncCommand OnSearchBarTextChangedCommand { get; }
        public AsyncCommand OnGoBackCommand { get; }

        /// <summary>
        /// Every command wraps a method of this class; the collection is created once and only
        /// cleared and refilled afterwards, so bindings to InventoryItems stay attached.
        /// </summary>
        public ReviewDosageViewModel()
        {
            PageAppearingCommand = new AsyncCommand(OnPageAppearing);
            PageDisappearingCommand = new AsyncCommand(OnPageDisappearing);
            SendDataBatchCommand = new AsyncCommand(CloseDosage);
            InventoryItems = new ObservableCollection<InventoryItemModel>();
            OnPressedCommand = new AsyncCommand<InventoryItemModel>(OnItemTouchPress);
            OnReleasedCommand = new AsyncCommand<InventoryItemModel>(OnItemTouchRelease);
            OnSearchBarTextChangedCommand = new AsyncCommand(OnSearchBarTextChanged);
            OnSearchButtonClickedCommand = new AsyncCommand(OnSearchButtonClicked);
            OnGoBackCommand = new AsyncCommand(OnGoBack);
        }
        #endregion Constructor

        /// <summary>
        /// Navigation happens on release only, since OnItemTouchPress just logs;
        /// ConfirmSendPageDetailString is the serialized server item set in LoadItems.
        /// </summary>
        public Task OnItemTouchRelease(InventoryItemModel item)
        {
            Debug.WriteString("[winlss] ConfirmSendViewModel.cs OnItemTouchRelease");
            // The full item JSON is passed, escaped, to the detail page as the Content query value.
            NavigationHelper.GoToPage("ReviewDosageItemDetailPage?Content=" + Uri.EscapeDataString(item.ConfirmSendPageDetailString), true);
            return Task.CompletedTask;
        }

        public Task OnGoBack()
        {
            Debug.WriteString("[winlss] InventoryInformationViewModel.cs OnGoBack");
            // ".." is the Shell route that goes back one level.
            NavigationHelper.GoToPage("..", true);
            return Task.CompletedTask;
        }
        /// <summary>
        /// Swaps the search button for the edit field whose text, AutoCompleteEditTextValue, is
        /// what OnSearchBarTextChanged filters by.
        /// </summary>
        public Task OnSearchButtonClicked()
        {
            SearchButtonIsVisible = false;
            AutoCompleteEditIsVisible = true;
            return Task.CompletedTask;
        }

        public Task OnItemTouchPress(InventoryItemModel item)
        {
            Debug.WriteString("[winlss] ConfirmSendViewModel.cs OnItemTouchPress");
            return Task.CompletedTask;
        }

        public Task OnToggled()
        {
            Debug.WriteString("[winlss] ConfirmSendViewModel.cs OnToggled");
            return Task.CompletedTask;
        }

        private bool _searchButtonIsVisible;
        private bool _autoCompleteEditIsVisible;

        public bool SearchButtonIsVisible
        {
            get => _searchButtonIsVisible;
            set => SetProperty(ref _searchButtonIsVisible, value);
        }

        public bool AutoCompleteEditIsVisible
        {
            get => _autoCompleteEditIsVisible;
            set => SetProperty(ref _autoCompleteEditIsVisible, value);
        }

        /// <summary>
        /// Matching is a case-insensitive substring test, so an empty search value matches every
        /// name and restores the full list; a null value throws and is caught by
        /// OnSearchBarTextChanged. The list is restored from the snapshot only when its count
        /// differs from the snapshot's, so equal counts are taken to mean the list is unfiltered.
        /// </summary>
        private Task FilterItems(string searchValue)
        {
            if (InventoryItemsBackupCache == null)
            {
                InventoryItemsBackupCache = new ObservableCollection<InventoryItemModel>(InventoryItems);
            }
            else
            {
                if (InventoryItemsBackupCache.Count != InventoryItems.Count)
                {
                    InventoryItems.Clear();
                    for (int i = 0; i < InventoryItemsBackupCache.Count; ++i)
                    {
                        InventoryItems.Add(InventoryItemsBackupCache[i]);
                    }
                }
            }

            // After each removal the scan breaks and restarts from index 0 if items remain past
            // the removed index, otherwise it stops. Example with "asp" over [Aspirin, Baby oil,
            // Aspro]: index 1 is removed and the count becomes 2, so the scan restarts; Aspirin
            // and Aspro both match, and at index 1 the count equals i+1, which ends the loop.
            bool keepFiltering = InventoryItems.Count > 0;
            while (keepFiltering)
            {
                for (int i = 0; i < InventoryItems.Count; ++i)
                {
                    if (InventoryItems[i].ItemName.IndexOf(searchValue, StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        InventoryItems.RemoveAt(i);
                        if (InventoryItems.Count > i)
                        {
                            break;
                        }
                        else
                        {
                            keepFiltering = false;
                            break;
                        }
                    }
                    else
                    {
                        if (InventoryItems.Count <= i)
                        {
                            keepFiltering = false;
                        }
                        else if (InventoryItems.Count == (i + 1))
                        {
                            keepFiltering = false;
                        }
                    }
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns a completed task at once; the dialogs and the PUT run later in the dispatched
        /// lambda, so awaiting this command does not wait for the dosage to close. The outer catch
        /// covers only the scheduling; failures inside the lambda are caught and logged there.
        /// </summary>
        public Task CloseDosage()
        {
            try
            {
                var state = false;
                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        state = await Application.Current.MainPage.DisplayAlert(Resources.ConfirmSendPageAlert, Resources.ConfirmSendPageQuestion, Resources.ConfirmSendPageConfirm, Resources.ConfirmSendPageCancel);
                        if (state)
                        {
                            // Refusing this second question does nothing further, while refusing
                            // the first only logs.
                            state = await Application.Current.MainPage.DisplayAlert("", Resources.ConfirmSendPageQuestionAdditional, Resources.ConfirmSendPageAditionalYes, Resources.ConfirmSendPageAditionalNo);
                            if (state)
                            {
                                //code placed here will execute after OK has been pressed in above popup
                                Debug.WriteString("[winlss] ConfirmSendViewModel.cs SendDataBatch sending items");
                                var httpHelper = new HttpHelper();
                                var httpStatus = new OptionalParam<bool>();
                                // The response is only logged, and httpStatus is not read
                                // afterwards, so navigation back follows whatever the server
                                // returned.
                                var data = await httpHelper.PutDataWithApiKey(AppSession.Instance.Token, "", "dosage/close", httpStatus);
                                //Send data to server and clear
                                Debug.WriteString("[winlss] ConfirmSendViewModel.cs SendDataBatch " + data);
                                // The flag is set before navigating; the non-thread-safe
                                // navigation call is used because this code already runs on the
                                // main thread inside the dispatched lambda.
                                AppSession.Instance.ClearSearchPage = true;
                                NavigationHelper.GoToPageWithoutThreadSafety("..", true);
                            }
                        }
                        else
                        {
                            Debug.WriteString("[winlss] ConfirmSendViewModel.cs SendDataBatch doesnt work");
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.WriteString("[winlss] ConfirmSendViewModel.cs SendDataBatch Exception " + e.Message);
                    }
                });
            }
            catch (Exception e)
            {
                Debug.WriteString("[winlss] ConfirmSendViewModel.cs SendDataBatch Exception : " + e.Message);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unfiltered copy of the list taken on the first search; null means no snapshot yet, and
        /// OnPageAppearing resets it both before and after loading.
        /// </summary>
        public ObservableCollection<InventoryItemModel> InventoryItemsBackupCache { get; set; }

        public async Task LoadItems()
        {
            try
            {
                var httpHelper = new HttpHelper();
                var httpStatus = new OptionalParam<bool>();
                // Any exception from here on, whether from the request, the JSON parse or the
                // loop, ends the load; items already added stay in the list.
                var response = await httpHelper.GetDataWithApiKey(AppSession.Instance.Token, "", "dosage", httpStatus, true);
                // convert string to ENUMERABLE object
                Debug.WriteString("[winlss] ConfirmSendViewModel.cs LoadItems GET procuct result -> " + response + " \n");
                ServerDosageResponseProductList convertedResponse = JsonConvert.DeserializeObject<ServerDosageResponseProductList>(response);
                Debug.WriteString("[winlss] ConfirmSendViewModel.cs LoadItems DosageId: " + convertedResponse.DosageId);
                Debug.WriteString("[winlss] ConfirmSendViewModel.cs LoadItems Created: " + convertedResponse.Created.ToString());

                foreach (ServerDosageResponseDataItem item in convertedResponse.Items)
                {
                    var newItem = new InventoryItemModel();
                    newItem.ItemLot = item.Lot != null ? item.Lot : "";
                    newItem.ItemName = item.Name != null ? item.Name : "";
                    // "F2" uses the current culture's decimal separator, so 3.5 can render as
                    // "3,50"; the Replace turns it into "3.50€ ", trailing space included.
                    newItem.ItemSalePrice = (item.SalePrice.ToString("F2") + "€ ").Replace(",", ".");
                    // Rzl and Code are joined with no separator.
                    newItem.ItemCode = item.Rzl + item.Code;
                    newItem.ItemSuplement = item.Suplement != null ? item.Suplement : "";
                    newItem.ItemStockNo = item.StockNo.ToString();
                    newItem.ItemInStock = item.InStock.ToString();
                    if (item.Expiration != null)
                    {
                        try
                        {
                            // In "MM/yy" the slash is the culture's date separator, so some
                            // cultures give "05.27"; the Replace turns that into "05/27". If the
                            // conversion throws, ItemExpiration is left unset and the item is
                            // still added.
                            DateTime dt = (DateTime)item.Expiration;
                            newItem.ItemExpiration = dt.ToString("MM/yy").Replace(".", "/");
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("[winlss] ConfirmSendViewModel.cs LoadItems foreach Exception: " + e.Message);
                        }
                    }
                    else
                    {
                        // empty - add empty date
                        newItem.ItemExpiration = "";
                    }

                    // Set basic quantity of item
                    item.Quantity = (float)item.InStock;
                    // MUST be the last command, for item specific data manipulation.
                    newItem.ConfirmSendPageDetailString = JsonConvert.SerializeObject(item);
                    // The display item is added only after ConfirmSendPageDetailString is set, so
                    // the JSON holds the Quantity copied from InStock.
                    InventoryItems.Add(newItem);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[winlss] ConfirmSendViewModel.cs LoadItems Exception: " + e.Message);
            }
        }
        /// <summary>
        /// Clearing before the delay keeps the previous load's items from showing; the search UI is
        /// reset to the button state each time.
        /// </summary>
        public async Task OnPageAppearing()
        {
            InventoryItems.Clear();
            InventoryItemsBackupCache = null;
            await Task.Delay(333);
            Debug.WriteString("[winlss] ConfirmSendViewModel.cs OnPageAppearing");
            StackLayoutSpinningIconVisibility = true;
            AutoCompleteEditIsVisible = false;
            SearchButtonIsVisible = true;
            await LoadItems();
            // A search made while loading snapshotted the empty list; the next one takes the
            // loaded list.
            InventoryItemsBackupCache = null;
            // The spinner is hidden even when LoadItems failed and logged, leaving an empty or
            // partial list.
            StackLayoutSpinningIconVisibility = false;
        }
        /// <summary>
        /// Only hides the spinner; a load still running keeps adding items.
        /// </summary>
        public Task OnPageDisappearing()
        {

            Debug.WriteString("[winlss] ConfirmSendViewModel.cs OnPageDisappearing");
            StackLayoutSpinningIconVisibility = false;
            return Task.CompletedTask;
        }

        public bool StackLayoutSpinningIconVisibility
        {
            get { return _stackLayoutSpinningIconVisibility; }
            set
            {
                SetProperty(ref _stackLayoutSpinningIconVisibility, value);
            }
        }

        /// <summary>
        /// The text is read once before filtering; FilterItems completes synchronously, so the
        /// await adds no interleaving.
        /// </summary>
        public async Task OnSearchBarTextChanged()
        {
            try
            {
                string copy = AutoCompleteEditTextValue;
                await FilterItems(copy);
            }
            catch (Exception ex)
            {
                Debug.WriteString("[winlss] ConfirmSendViewModel.cs OnSearchBarTextChanged ex.Message" + ex.Message);
            }
        }

        private string _AutoCompleteEditTextValue;
        public string AutoCompleteEditTextValue
        {
            get
            {
                return _AutoCompleteEditTextValue;
            }
            set
            {
                // Raises PropertyChanged only on a real change; filtering itself runs through
                // OnSearchBarTextChangedCommand, not this setter.
                if (_AutoCompleteEditTextValue != value)
                {
                    _AutoCompleteEditTextValue = value;
                    OnPropertyChanged(nameof(AutoCompleteEditTextValue));
                }
            }
        }
    }
}
