/*
 * Runs a product search page: the user types text for suggestions, picks a suggestion or submits
 * text, or scans a barcode, and each path ends in an HTTP product lookup. The resulting rows go to
 * ProcessItemsResponseData, which opens the detail page straight away for exactly one row or
 * groups several rows into InventoryItems for the list. OnPageAppearing must run first, because it
 * stores the search bar control and its suggestion CollectionView that the later handlers read,
 * and it subscribes to Scanner.Instance.BarcodeScanned, which OnPageDisappearing undoes. Shared
 * AppSession flags (IsProcessingBarcode, IsPageRedirectedNow, IsAlertShowing) and the static
 * StandardInventoryItemDetailCache carry state between this page, the scanner and the detail page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Helpers;
using System.Runtime.CompilerServices;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.JsonTemplates;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Services;
using Device = Xamarin.Forms.Device;
using Xamarin.CommunityToolkit.ObjectModel;
using ZXing.Mobile;
using Xamarin.Essentials;
using MiveRex.WinLssInventory.NativeControls;
using Strings = MiveRex.WinLssInventory.Helpers.Strings;
using DevExpress.XamarinForms.Editors;
using System.Threading;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Extensions;
using ZXing;

using Barcode = MiveRex.WinLssInventory.Models.Barcode;
using MiveRex.WinLssInventory.Controls;


namespace MiveRex.WinLssInventory.ViewModels
{
    /// <summary>
    /// Maps the route query parameter Content onto the Content property, so navigating here with a
    /// Content value runs that setter and fills the page from serialized product rows.
    /// </summary>
    [QueryProperty(nameof(Content), nameof(Content))]
    internal class StandardInventorySearchViewModel : ViewModelBase
    {
        private string _GTIN_usedForSearch;
        /// <summary>
        /// One-shot flag. It is set just before code writes a suggestion name into the entry, so
        /// the next OnTextChanged call returns early and does not fetch suggestions for that text.
        /// OnTextChanged clears it again.
        /// </summary>
        private bool SearchEntryIgnoreOnTextChanged;
        /// <summary>
        /// Backing list for the suggestion dropdown. Handlers always clear and refill it on the
        /// main thread and then size SuggestionsCollectionView to match its count.
        /// </summary>
        private ObservableCollection<SuggestionItem> _suggestionsItemSource;
        /// <summary>
        /// Set in OnPageAppearing together with the public searchBarControl1 property. The submit
        /// and suggestion handlers read the entry text through this field, so they throw, and log,
        /// if the page never appeared.
        /// </summary>
        private Controls.SearchBarControl SearchBarControl1;
        private bool _stackLayoutSpinningIconVisibility;
        private string _AutoCompleteEditTextValue;
        private bool _isCameraButtonVisible;
        private bool _isCancelSearchButtonVisible;
        /// <summary>
        /// Holds the processed item count as text for binding. GoToConfirmSendPage parses it back
        /// to an int.
        /// </summary>
        private string _itemsProcessedCount;
        private bool _IsAutoCompleteEditLoadingAnimationActive;
        private string _content;

        public AsyncCommand<Entry> OnTextChangedCommand { get; set; }
        public AsyncCommand OnSearchEntrySubmitCommand { get; }
        public AsyncCommand<MiveRex.WinLssInventory.Controls.SearchEntry> OnSearchCancelCommand { get; set; }
       
        public ObservableCollection<InventoryItemModel> InventoryItems { get; }
        public AsyncCommand<MiveRex.WinLssInventory.Controls.SearchBarControl> OnPageAppearingCommand { get; }
        public AsyncCommand PageDisappearingCommand { get; }
        public AsyncCommand GoToConfirmSendPageCommand { get; set; }
        public AsyncCommand<SuggestionItem> OnSuggestionPressedCommand { get; }
        public AsyncCommand<SuggestionItem> OnSuggestionReleasedCommand { get; }
        public AsyncCommand GoToCameraScanItemPageCommand { get; set; }
        public AsyncCommand<InventoryItemDetailModel> GoToSingleItemPageCommand { get; }
        public AsyncCommand<AutoCompleteEditTextChangeReason> OnSearchBarTextChangedCommand { get; }
        public AsyncCommand ItemCountEntryOnSubmitCommand { get; }
        public AsyncCommand<string> OnSearchSubmittedCommand { get; }
        public AsyncCommand OnGoBackCommand { get; }

        /// <summary>
        /// Public copy of the same control that the SearchBarControl1 field holds. OnPageAppearing
        /// assigns both.
        /// </summary>
        public MiveRex.WinLssInventory.Controls.SearchBarControl searchBarControl1 { get; set; }

        public ObservableCollection<SuggestionItem> SuggestionsItemSource
        {
            get
            {
                return _suggestionsItemSource;
            }
            set
            {
                _suggestionsItemSource = value;
                OnPropertyChanged("SuggestionsItemSource");
            }
        }

        /// <summary>
        /// Taken from the search bar control on each appearance. Its HeightRequest is set to 0 to
        /// hide the suggestions and to a row-based height to show them.
        /// </summary>
        public CollectionView SuggestionsCollectionView { get; set; }

        /// <summary>
        /// Wires each command to its handler. ItemsProcessedCount starts at "0", so
        /// GoToConfirmSendPage can parse it before the server count arrives.
        /// </summary>
        public StandardInventorySearchViewModel()
        {
            InventoryItems = new ObservableCollection<InventoryItemModel>();

            

            OnGoBackCommand = new AsyncCommand(OnGoBack);
            OnSearchSubmittedCommand = new AsyncCommand<string>(OnSearchSubmitted);
            OnPageAppearingCommand = new AsyncCommand<Controls.SearchBarControl>(OnPageAppearing);
            PageDisappearingCommand = new AsyncCommand(OnPageDisappearing);
            GoToConfirmSendPageCommand = new AsyncCommand(GoToConfirmSendPage);
            GoToCameraScanItemPageCommand = new AsyncCommand(GoToCameraScanItemPage);
            GoToSingleItemPageCommand = new AsyncCommand<InventoryItemDetailModel>(GoToSingleItemPage);
            OnTextChangedCommand = new AsyncCommand<Entry>(OnTextChanged);
            ItemCountEntryOnSubmitCommand = new AsyncCommand(ItemCountEntryOnSubmit);
            // Assigns the backing field directly, so no PropertyChanged is raised during
            // construction.
            _suggestionsItemSource = new ObservableCollection<SuggestionItem>();
            OnSuggestionPressedCommand = new AsyncCommand<SuggestionItem>(OnSuggestionPressed);
            OnSuggestionReleasedCommand = new AsyncCommand<SuggestionItem>(OnSuggestionRelease);
            SearchEntryIgnoreOnTextChanged = false;
            OnSearchEntrySubmitCommand = new AsyncCommand(OnSearchEntrySubmit);
            ItemsProcessedCount = "0";
            OnSearchCancelCommand = new AsyncCommand<Controls.SearchEntry>(OnSearchCancel);
        }

        /// <summary>
        /// Queues the clearing of the entry text and the hiding of the cancel button on the main
        /// thread, and returns a completed task without waiting for that UI work.
        /// </summary>
        public Task OnSearchCancel(Controls.SearchEntry searchEntry)
        {
            Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () => {

                searchEntry.Text = "";

                IsCancelSearchButtonVisible = false;
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stores the control references, optionally resets the page, shows the cached count,
        /// subscribes to scans, consumes any barcode left by the camera page, and then refreshes
        /// the count from the server.
        /// </summary>
        public async Task OnPageAppearing(Controls.SearchBarControl searchBarControl1)
        {
            SuggestionsCollectionView = searchBarControl1.CollectionViewPublic;
            SearchBarControl1 = searchBarControl1;

            // ClearSearchPage is an AppSession flag. When it is set, the text and the results are
            // reset once and the flag is cleared, so later appearances keep the previous results.
            if (WinLSS.Helpers.AppSession.Instance.ClearSearchPage)
            {
                AutoCompleteEditTextValue = "";
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnPageAppearing this.InventoryItems.Clear()");
                InventoryItems.Clear();
                WinLSS.Helpers.AppSession.Instance.ClearSearchPage = false;
            }


            IsCameraButtonVisible = ApplicationSettings.IsCameraUsedForScanning;
            this.searchBarControl1 = searchBarControl1;
            StackLayoutSpinningIconVisibility = false;


            // Shows the cached count at once, so the label has a value while the server request
            // below runs. A successful response overwrites it.
            ItemsProcessedCount = WinLSS.Helpers.AppSession.Instance.CachedCountOfItemsInDosage.ToString();

            Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnPageAppearing");
            // Paired with the unsubscribe in OnPageDisappearing. Each += adds another handler, so
            // two appearances without a disappearance in between would make every scan run the
            // handler twice.
            Scanner.Instance.BarcodeScanned += OnBarcodeScanned;
            await Task.Delay(200);
            try
            {
                // The camera scan page leaves its result in a static field. The value is copied
                // into Scanner.Instance.Barcode because OnBarcodeScanned reads it from there, and
                // the handler is called directly with null sender and args, which it does not use.
                if (CameraItemScanViewModel.BarcodeFromCameraItemScanViewModel != null)
                {
                    Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnPageDisappearing BarcodeFromCameraItemScanViewModel not null");
                    Scanner.Instance.Barcode = CameraItemScanViewModel.BarcodeFromCameraItemScanViewModel;
                    OnBarcodeScanned(null, null);
                    CameraItemScanViewModel.BarcodeFromCameraItemScanViewModel = null;
                }
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnPageAppearing 2 exception " + e.Message);
            }
            // Cleared again outside the try, so the barcode is not reused on the next appearance
            // even when handling it threw.
            CameraItemScanViewModel.BarcodeFromCameraItemScanViewModel = null;
            await Task.Delay(300);
            try
            {
                HttpHelper httpHelper = new HttpHelper();
                // Asks the server for the current count and caches it in AppSession. Any failure,
                // whether network, JSON or a null response, is only logged, and the cached value
                // stays on screen.
                string responseString = await httpHelper.GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, "", "dosage/itemscount", null, true);
                ServerItemsCountResponse serverItemsCountResponse = JsonConvert.DeserializeObject<ServerItemsCountResponse>(responseString);
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnPageAppearing dosage/itemscount responseString -> " + responseString);
                ItemsProcessedCount = serverItemsCountResponse.ItemsCount.ToString();
                WinLSS.Helpers.AppSession.Instance.CachedCountOfItemsInDosage = serverItemsCountResponse.ItemsCount;
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnPageAppearing 1 exception " + e.Message);
            }
        }

        /// <summary>
        /// Hides the suggestions and runs the same search as a picked suggestion, using the entry's
        /// current text. The UI clearing is queued and not awaited, so the search can start before
        /// it runs.
        /// </summary>
        private async Task OnSearchEntrySubmit()
        {
            try
            {
                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () => {
                    SuggestionsItemSource.Clear();
                    SuggestionsCollectionView.HeightRequest = 0;
                });
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchEntrySubmit this.SearchBarControl1.SearchEntry.Text " + SearchBarControl1.SearchEntry.Text + " ");
                await OnSearchSubmitted(SearchBarControl1.SearchEntry.Text);
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchEntrySubmit Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Only writes a debug line. The command has no other effect.
        /// </summary>
        public Task ItemCountEntryOnSubmit()
        {
            Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs ItemCountEntryOnSubmit");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Does nothing. Selection is handled on release by OnSuggestionRelease.
        /// </summary>
        public Task OnSuggestionPressed(SuggestionItem item)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes the chosen name into the entry with the ignore flag set, so no new suggestion
        /// fetch starts. It then hides the dropdown, searches for the name and hides the keyboard.
        /// </summary>
        public async Task OnSuggestionRelease(SuggestionItem item)
        {
            try
            {
                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () => {
                    SearchEntryIgnoreOnTextChanged = true;
                    SearchBarControl1.SearchEntry.Text = item.Name;
                    SuggestionsItemSource.Clear();
                    SuggestionsCollectionView.HeightRequest = 0;
                });

                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSuggestionRelease autoCompleteEdit.Text " + item.Name + " ");

                // Searches with item.Name rather than the entry text, so the result does not
                // depend on whether the queued UI write has run yet.
                await OnSearchSubmitted(item.Name);

                DependencyService.Get<IKeyboardHelper>().HideKeyboard();
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSuggestionRelease Exception: " + e.Message);
            }


        }

        /// <summary>
        /// Fetches name suggestions for the entry text and replaces the dropdown contents, unless
        /// the one-shot ignore flag is set. Any exception, including a null Text, is caught and
        /// logged.
        /// </summary>
        public async Task OnTextChanged(Xamarin.Forms.Entry entry1)
        {
            // Consumes the flag set by OnSuggestionRelease, so only the text change caused by that
            // write is skipped.
            if(SearchEntryIgnoreOnTextChanged)
            {
                SearchEntryIgnoreOnTextChanged = false;
                return;
            }


            try
            {
                Helpers.Debug.WriteString($"[winlss] {entry1}");

                Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs OnSearchBarTextChanged this.SuggestionsItemSource.Count {SuggestionsItemSource.Count}");
                // Diacritics are removed here and again in the staleness check below, so both
                // sides of that comparison are normalized the same way.
                string searchValue = entry1.Text.RemoveDiacritics();

               

                // The cancel button shows for any non-empty text, including one or two characters
                // that are too short to fetch suggestions.
                if (searchValue.Length == 0)
                {
                    IsCancelSearchButtonVisible = false;
                }
                else
                {
                    IsCancelSearchButtonVisible = true;
                }


                List<SuggestionItem> newItems = new List<SuggestionItem>();

                // Below three characters newItems stays empty, so the list below is cleared.
                // Deleting back to "ab", for example, empties the suggestions.
                if (searchValue.Length >= 3)
                {
                    HttpHelper httpHelper = new HttpHelper();
                    OptionalParam<bool> httpStatus = new OptionalParam<bool>();
                    string responseString = "";
                    // With the hide-zero setting on, the in-stock endpoint is used with the value
                    // escaped into the path. Otherwise the generic product endpoint gets the
                    // search value as an argument. Both calls report success through httpStatus.
                    if (ApplicationSettings.IsHideZeroQuantitytItemsActive)
                    {
                        responseString = await httpHelper.GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, searchValue, $"product/{Uri.EscapeDataString(searchValue)}/instock", httpStatus, true);
                    }
                    else
                    {
                        responseString = await httpHelper.GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, searchValue, "product", httpStatus, true);
                    }
                    if (httpStatus.IsSuccess == true)
                    {
                        Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchBarTextChanged GET procuct result -> " + responseString + " ");
                        Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchBarTextChanged result " + responseString);
                        try
                        {
                            List<ServerProductResponseDataItem> serverProductResponseDataItems = JsonConvert.DeserializeObject<List<ServerProductResponseDataItem>>(responseString);
                            // With the setting on, rows with quantity 0 are also dropped here,
                            // after the server response.
                            if(ApplicationSettings.IsHideZeroQuantitytItemsActive == true)
                            {
                                serverProductResponseDataItems = serverProductResponseDataItems.Where(item => item.Quantity > 0).ToList();
                            }
                            // Names are made distinct, so several rows with the same product name
                            // give one suggestion. Three rows named "X" produce a single "X"
                            // entry.
                            foreach (var name in serverProductResponseDataItems.Select(item => item.Name).Distinct().ToList())
                            {
                                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchBarTextChanged suggestion name -> " + name);
                                newItems.Add(new SuggestionItem(name));
                            }
                        }
                        catch (Exception e)
                        {
                            // A parse failure leaves newItems empty, so the dropdown is cleared
                            // below.
                            Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchBarTextChanged JsonConvert exception " + e.Message + " ");
                        }
                    }
                }

                // A newer text has been typed meanwhile; its own request fills the list.
                if (entry1.Text.RemoveDiacritics() != searchValue)
                {
                    return;
                }

                // The list is emptied and refilled together on the main thread, so batches never
                // mix.
                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                {
                    SuggestionsItemSource.Clear();
                    for (int i = 0; i < newItems.Count; i++)
                    {
                        SuggestionsItemSource.Add(newItems[i]);
                        Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchBarTextChanged added item to name -> " + newItems[i].Name);
                    }
                    // The loading animation is switched off only here, together with the refill.
                    // An early return for stale text leaves it unchanged.
                    IsAutoCompleteEditLoadingAnimationActive = false;

                    // Each row gets 35 units of height, capped at 280, which is eight rows. Three
                    // suggestions give 105, and twelve give 280 with scrolling.
                    int height = SuggestionsItemSource.Count * 35;
                    if (height > 280)
                    {
                        height = 280;
                    }
                    SuggestionsCollectionView.HeightRequest = height;
                });
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchBarTextChanged Message" + e.Message);
            }
        }

        /// <summary>
        /// Builds one InventoryItemModel for each distinct (LssCardId, StockNo) pair. The header
        /// shows the summed quantity, and there is one detail entry per row, ordered by quantity
        /// from high to low. The redirect flag is released at the end.
        /// </summary>
        void ProcessItemList(List<ServerProductResponseDataItem> items)
        {
            try
            {
                StackLayoutSpinningIconVisibility = false;
                

                // Maps each LssCardId to its distinct StockNo values. Rows (card 7, stock 1, qty
                // 2), (7, 1, qty 3) and (7, 2, qty 0) give 7 → [1, 2], which is two candidate list
                // entries.
                foreach (var keyValuePairItem in items.GroupBy(item => item.LssCardId).ToDictionary(group => group.Key, group => group.Select(item => item.StockNo).Distinct().ToList()))
                {
                    foreach (int stockNumberInLoop in keyValuePairItem.Value)
                    {
                        Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs ProcessItemList {keyValuePairItem.Key}");
                        // The first row of the pair supplies the header's name, supplement, code
                        // and stock number.
                        ServerProductResponseDataItem serverProductResponseDataItem = items.Where(linqItem => linqItem.LssCardId == keyValuePairItem.Key && linqItem.StockNo == stockNumberInLoop).FirstOrDefault();
                        var itemsListForQuantity = items.Where(linqItem => linqItem.LssCardId == keyValuePairItem.Key && linqItem.StockNo == stockNumberInLoop).ToList();
                        var SumQuantity = itemsListForQuantity.Sum(item => item.Quantity);
                        // A whole pair is skipped only when its summed quantity is 0 and hide-zero
                        // is on. In the example above, stock 2 (sum 0) would be dropped and stock
                        // 1 (sum 5) shown.
                        if(!(SumQuantity == 0 && ApplicationSettings.IsHideZeroQuantitytItemsActive == true))
                        {
                            string stockInfo = "";
                            // The label uses the Slovak abbreviation only when the culture name is
                            // exactly "sk". A name such as "sk-SK" falls to the else branch.
                            if (LocalizationResourceManager.Current.CurrentCulture.Name == "sk")
                            {
                                stockInfo = Properties.Resources.WarehouseText + " č. " + serverProductResponseDataItem.StockNo;
                            }
                            else
                            {
                                stockInfo = Properties.Resources.WarehouseText + " no. " + serverProductResponseDataItem.StockNo;
                            }

                            var inventoryItemModel = new InventoryItemModel(serverProductResponseDataItem.Name,
               serverProductResponseDataItem.Suplement, serverProductResponseDataItem.Rzl + serverProductResponseDataItem.Code,
                ApplicationSettings.IsHideCountOfAllItemsActive == true ? "" : (SumQuantity.ToString() + " ks"),
                stockInfo);

                            itemsListForQuantity = itemsListForQuantity.OrderByDescending(item => item.Quantity).ToList();
                            foreach (var item in itemsListForQuantity)
                            {
                                try
                                {
                                    if (item.Quantity == 0 && ApplicationSettings.IsHideZeroQuantitytItemsActive == true)
                                    {
                                        continue;
                                    }
                                    // The quantity is copied into AdditionalQuantityInfo before
                                    // serializing, so the JSON passed to the detail page carries
                                    // it. The serialization also runs before Expiration is
                                    // reformatted, so the JSON keeps the expiration string as
                                    // received.
                                    item.AdditionalQuantityInfo = item.Quantity;
                                    string lssCardItemSerialized = JsonConvert.SerializeObject(item);
                                    // Only parseable dates are reformatted; other values are shown
                                    // as received. In "MM/yy" the slash is the culture's date
                                    // separator, so Replace turns a dot separator back into a
                                    // slash.
                                    if (DateTime.TryParse(item.Expiration, out DateTime dt))
                                    {
                                        Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs ProcessItemList parsed date: {dt}");
                                        item.Expiration = dt.ToString("MM/yy").Replace(".", "/");
                                    }
                                    // The price is formatted with two decimals and any comma is
                                    // replaced by a dot, so 12.5 shows as "12.50€" even under a
                                    // comma-decimal culture.
                                    var inventoryItemDetailModel = new InventoryItemDetailModel((item.SalePrice.ToString("F2") + "€").Replace(",", "."), item.Expiration,
                               item.Lot, ApplicationSettings.IsHideCountOfAllItemsActive == true ? "" : item.Quantity.ToString(), lssCardItemSerialized,
                               "");
                                    // The row's GTINs are copied onto the detail model so that
                                    // GoToSingleItemPage can fill the detail cache from them.
                                    item.GTINs.ForEach(gtin =>
                                    {
                                        inventoryItemDetailModel.AssociatedGTINs.Add(gtin);
                                    });
                                    inventoryItemModel.InventoryItemDetails.Add(inventoryItemDetailModel);

                                }
                                catch (Exception e)
                                {
                                    Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs ProcessItemList foreach exception " + e.Message);
                                }

                            }

                            InventoryItems.Add(inventoryItemModel);

                        }

                    }


                }
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs ProcessItemList(List<ServerProductResponseDataItem> items) " + e.Message);
            }

            // Outside the try, so the redirect flag is released whether or not building the list
            // threw.
            Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 0);
        }

        /// <summary>
        /// Opens the detail page for a tapped row. Interlocked.Exchange returns the previous value,
        /// so if it was already 1 another navigation is in progress and this call returns, and a
        /// double tap navigates once. The cache is filled with the click type and the row's GTINs
        /// before navigating, and the flag is released on both success and failure.
        /// </summary>
        public async Task GoToSingleItemPage(InventoryItemDetailModel inventoryItemDetailModel)
        {

            if (Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 1) == 1)
            {
                Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs GoToSingleItemPage return Navigation blocked");
                return;
            }
            try
            {

                Helpers.Debug.WriteString($"[winlss] GoToSingleItemPage");
                Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs GoToSingleItemPag {inventoryItemDetailModel.ItemDataInJsonStringFormat}");

                StandardInventoryItemDetailCache.Type = "CLICK_ON_ITEM";
                StandardInventoryItemDetailCache.GTINs.Clear();
                inventoryItemDetailModel.AssociatedGTINs.ForEach(item =>
                {
                    StandardInventoryItemDetailCache.GTINs.Add(item);
                });

                InventoryItemDetailModel.ActiveObjectInDetail = inventoryItemDetailModel;

                // The row's JSON travels escaped in the Content query parameter of the detail
                // route.
                NavigationHelper.GoToPageWithoutThreadSafety($"StandardInventoryItemDetailPage?Content={Uri.EscapeDataString(inventoryItemDetailModel.ItemDataInJsonStringFormat)}");
                Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 0);
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs GoToSingleItemPage() exception " + e.Message);
                Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 0);
            }
        }

        /// <summary>
        /// Undoes the subscription made in OnPageAppearing, so scans on other pages do not reach
        /// this view model.
        /// </summary>
        public Task OnPageDisappearing()
        {
            Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnPageDisappearing");
            Scanner.Instance.BarcodeScanned -= OnBarcodeScanned;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens the review page only when the count is above zero. int.Parse throws if the text is
        /// not a number.
        /// </summary>
        public Task GoToConfirmSendPage()
        {
            if(int.Parse(ItemsProcessedCount) > 0)
            {
                NavigationHelper.GoToPage("ReviewDosagePage");
            }
            return Task.CompletedTask;
        }

        public Task GoToCameraScanItemPage()
        {
            NavigationHelper.GoToPage("CameraItemScanPage");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Dispatches parsed rows. Zero rows releases the redirect flag and changes nothing else.
        /// One row navigates straight to the detail page with that row as JSON. More rows go to
        /// ProcessItemList, which fills the list. The work runs synchronously and the method
        /// returns a completed task.
        /// </summary>
        Task ProcessItemsResponseData(List<ServerProductResponseDataItem> items)
        {
            Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs ProcessItemsResponseData");
            StackLayoutSpinningIconVisibility = false;
            try
            {
                if (items.Count == 0)
                {
                    Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs ProcessItemsResponseData items.Count == 0");
                    Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 0);
                }
                else if (items.Count == 1)
                {
                    // A single row is sent whole as escaped JSON in the route query.
                    var serverResponseDataItemAsString = JsonConvert.SerializeObject(items[0]);
                    Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs ProcessItemsResponseData GoToSingleItemPage");
                    Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs ProcessItemsResponseData " + serverResponseDataItemAsString);
                    NavigationHelper.GoToPage($"StandardInventoryItemDetailPage?Content={Uri.EscapeDataString(serverResponseDataItemAsString)}");
                }
                else
                {

                    
                    ProcessItemList(items);

                }
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] InventorySeachViewModel.cs ProcessItemsResponseData Exception " + e.Message + " ");
                Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 0);
            }
            return Task.CompletedTask;
        }



        /// <summary>
        /// Handles one scanned barcode end to end. The IsProcessingBarcode exchange makes it
        /// single-entry: a scan that arrives while another is being handled is dropped, not queued.
        /// The flag is released at the end on every path that gets past the gate.
        /// </summary>
        protected async void OnBarcodeScanned(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsProcessingBarcode, 1) == 1)
            {
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnBarcodeScanned IsBarcodeScannedNow already 1");
                return;
            }

            Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
            {
                SuggestionsItemSource.Clear();
                SuggestionsCollectionView.HeightRequest = 0;
            });

            // While an alert is showing, the scan is ignored apart from the suggestion clearing
            // above.
            if (WinLSS.Helpers.AppSession.IsAlertShowing == false)
            {
                try
                {
                    // Reads the barcode from Scanner.Instance.Barcode, which the scanner sets or
                    // OnPageAppearing copies from the camera page.
                    var barcode = Scanner.Instance?.Barcode;
                    string responseString = "";

                    Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs OnBarcodeScanned barcode.Text {barcode.Text} ");
                    Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs OnBarcodeScanned barcode.BarcodeType {barcode.BarcodeType} ");

                    Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                    {
                        DependencyService.Get<IKeyboardHelper>().HideKeyboard();
                    });
                    Helpers.Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnBarcodeScanned this.InventoryItems.Clear()");
                    // Old results are cleared and the spinner is shown before the lookup. Every
                    // path below ends with the spinner hidden.
                    InventoryItems.Clear();
                    StackLayoutSpinningIconVisibility = true;

                    OptionalParam<bool> httpStatus;
                    
                    // Both spellings of each barcode type name are accepted.
                    if (barcode.BarcodeType == "DATAMATRIX" || barcode.BarcodeType == "DATA_MATRIX")
                    {
                        // The first lookup joins product code, lot and expiration with slashes and
                        // passes false as the last argument. When it returns rows, the cache
                        // records the DATAMATRIX type, the product code as the only GTIN and the
                        // serial number.
                        DataMatrixCode dataMatrix = DataMatrixCode.ParseDataMatrix(barcode.Text);
                        httpStatus = new OptionalParam<bool>();
                        responseString = await new HttpHelper().GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, $"{dataMatrix.ProductCode}/{dataMatrix.Lot}/{dataMatrix.Expiration}", "gtin", httpStatus, false); // try first with strict condition
                        if (httpStatus.IsSuccess == true)
                        {
                            List<ServerProductResponseDataItem> items = HttpResponseHelper.ParseResponseProductDataItems(responseString);
                            if(items.Count > 0)
                            {
                                StandardInventoryItemDetailCache.Type = "DATAMATRIX";
                                StandardInventoryItemDetailCache.GTINs.Clear();
                                StandardInventoryItemDetailCache.GTINs.Add(dataMatrix.ProductCode);
                                StandardInventoryItemDetailCache.SerialNumber = dataMatrix.SerialNumber;
                                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnBarcodeScanned this.ProcessProductsResponse(response) 1");
                                await this.ProcessItemsResponseData(items);
                            }
                            else
                            {
                                // Fallback when the strict lookup succeeded but found nothing: it
                                // searches by product code alone.
                                Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs OnBarcodeScanned cant do this.ProcessProductsResponse(response) 2");
                                responseString = await new HttpHelper().GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, $"{dataMatrix.ProductCode}", "gtin", httpStatus, true);
                                if (httpStatus.IsSuccess == true)
                                {
                                    items = HttpResponseHelper.ParseResponseProductDataItems(responseString);
                                    // With exactly one row, the cache is filled as for EAN13,
                                    // using that row's GTINs and no serial number.
                                    if(items.Count == 1)
                                    {
                                        StandardInventoryItemDetailCache.Type = "EAN13";
                                        StandardInventoryItemDetailCache.GTINs.Clear();
                                        items[0].GTINs.ForEach(gtin =>
                                        {
                                            StandardInventoryItemDetailCache.GTINs.Add(gtin);
                                        });
                                        StandardInventoryItemDetailCache.SerialNumber = "";
                                    }
                                    
                                    if (items.Count > 0)
                                    {
                                        Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnBarcodeScanned this.ProcessProductsResponse(response) " + responseString + " 2");
                                        await Device.InvokeOnMainThreadAsync(async () =>
                                        {
                                            // IsAlertShowing is set while the alert is open, which
                                            // the check above reads. Processing continues only
                                            // after the user dismisses the alert, because the call
                                            // is awaited.
                                            WinLSS.Helpers.AppSession.IsAlertShowing = true;
                                            await Application.Current.MainPage.DisplayAlert("",
                                                Properties.Resources.InventorySearchPageLotAndExpiryNotFoundAlert,
                                                Properties.Resources.Ok);
                                            WinLSS.Helpers.AppSession.IsAlertShowing = false;
                                        });
                                        await this.ProcessItemsResponseData(items);
                                    }
                                }
                                else
                                {
                                    Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs OnBarcodeScanned cant do this.ProcessProductsResponse(response) 2");
                                    Alerts.DisplayHttpErrorAlert();
                                }
                            }                   
                        }
                        else
                        {
                            Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs OnBarcodeScanned cant do this.ProcessProductsResponse(response) 2");
                            Alerts.DisplayHttpErrorAlert();
                        }

                    }
                    else if (barcode.BarcodeType == "EAN13" || barcode.BarcodeType == "EAN_13")
                    {
                        // EAN13: looks up the scanned text as a GTIN. When rows are found, the
                        // cache holds that text as the only GTIN and no serial number.
                        httpStatus = new OptionalParam<bool>();
                        responseString = await new HttpHelper().GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, barcode.Text, "gtin", httpStatus, true);
                        if (httpStatus.IsSuccess == true)
                        {
                            List<ServerProductResponseDataItem> items = HttpResponseHelper.ParseResponseProductDataItems(responseString);
                            if(items.Count > 0)
                            {
                                StandardInventoryItemDetailCache.SerialNumber = "";
                                StandardInventoryItemDetailCache.Type = "EAN13";
                                StandardInventoryItemDetailCache.GTINs.Clear();
                                StandardInventoryItemDetailCache.GTINs.Add(barcode.Text);
                            }
                                if (httpStatus.IsSuccess == true && items.Count > 0)
                                {
                                    Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnBarcodeScanned this.ProcessProductsResponse(response) 3");
                                    await this.ProcessItemsResponseData(items);
                                }
                                else
                                {
                                    Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs OnBarcodeScanned cant do this.ProcessProductsResponse(response) 3");
                                    // A successful request with no rows shows the unknown-code
                                    // alert, while a failed request shows the HTTP error alert.
                                    Alerts.DisplayUnknownCodeAlert();
                                }
                        }
                        else
                        {
                            Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs OnBarcodeScanned httpStatus.IsSuccess false");
                            Alerts.DisplayHttpErrorAlert();
                        }
                    }
                    else
                    {
                        // Any other barcode type only shows the unsupported-format alert.
                        Alerts.DisplayUnsupportedBarcodeFormatAlert();
                    }

                }
                catch (Exception exception)
                {
                    Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs OnBarcodeScanned Exception " + exception.Message + " ");
                    StackLayoutSpinningIconVisibility = false;
                }
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnBarcodeScanned OnBarcodeScanned done");
                StackLayoutSpinningIconVisibility = false;
            }
            Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsProcessingBarcode, 0);
        }

        /// <summary>
        /// Navigates back to the previous page in the Shell route stack.
        /// </summary>
        public Task OnGoBack()
        {
            Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnGoBack return Navigation blocked");
            NavigationHelper.GoToPage("..");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Clears the results, shows the spinner, and queries the same endpoint that OnTextChanged
        /// uses for the normalized text. Rows go to ProcessItemsResponseData. With zero rows or a
        /// failed request, the list stays empty and no alert is shown.
        /// </summary>
        private async Task OnSearchSubmitted(string searchValue)
        {
            try
            {
                searchValue = searchValue.RemoveDiacritics();
                Helpers.Debug.WriteString($"[winlss] InventorySearchViewModel.cs OnSearchSubmitted  searchValue.RemoveDiacritics() " + searchValue.RemoveDiacritics());
                Helpers.Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnSearchSubmitted this.InventoryItems.Clear()");
                InventoryItems.Clear();
                StackLayoutSpinningIconVisibility = true;
                IsAutoCompleteEditLoadingAnimationActive = false;
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchSubmitted   " + searchValue + " ");
                var responseString = "";

                HttpHelper httpHelper = new HttpHelper();
                OptionalParam<bool> httpStatus = new OptionalParam<bool>();
                if (ApplicationSettings.IsHideZeroQuantitytItemsActive)
                {
                    responseString = await httpHelper.GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, searchValue, $"product/{Uri.EscapeDataString(searchValue)}/instock", httpStatus, true);
                }
                else
                {
                    responseString = await httpHelper.GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, searchValue, "product", httpStatus, true);
                }
                StackLayoutSpinningIconVisibility = true;
                if (httpStatus.IsSuccess == true)
                {
                    List<ServerProductResponseDataItem> items = HttpResponseHelper.ParseResponseProductDataItems(responseString);
                    Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchSubmitted GET procuct result -> " + responseString + " ");
                    Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchSubmitted " + responseString);
                    if (items.Count > 0)
                    {
                        await this.ProcessItemsResponseData(items);
                    }
                }

                // By this point a single-row result has already started navigating to the detail
                // page. The spinner is hidden in either case.
                StackLayoutSpinningIconVisibility = false;

            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchSubmitted Exception: " + e.Message);
            }
        }

        public bool StackLayoutSpinningIconVisibility
        {
            get
            {
                return _stackLayoutSpinningIconVisibility;
            }
            set
            {
                SetProperty(ref _stackLayoutSpinningIconVisibility, value);
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public string AutoCompleteEditTextValue
        {
            get
            {
                return _AutoCompleteEditTextValue;
            }
            set
            {
                if (_AutoCompleteEditTextValue != value)
                {
                    _AutoCompleteEditTextValue = value;
                    OnPropertyChanged("AutoCompleteEditTextValue");
                }
            }
        }

        public bool IsCameraButtonVisible
        {
            get

            {
                return _isCameraButtonVisible;
            }
            set
            {
                SetProperty(ref _isCameraButtonVisible, value);
            }
        }

        public bool IsCancelSearchButtonVisible
        {
            get
            {
                return _isCancelSearchButtonVisible;
            }
            set
            {
                SetProperty(ref _isCancelSearchButtonVisible, value);
            }
        }

        public string ItemsProcessedCount { 
            get
            {
                return _itemsProcessedCount;
            }
            set
            {
                SetProperty(ref _itemsProcessedCount, value);
            }
        }

        public bool IsAutoCompleteEditLoadingAnimationActive
        {
            get
            {
                return _IsAutoCompleteEditLoadingAnimationActive;
            }
            set
            {
                if (_IsAutoCompleteEditLoadingAnimationActive != value)
                {
                    _IsAutoCompleteEditLoadingAnimationActive = value;
                    OnPropertyChanged("IsAutoCompleteEditLoadingAnimationActive");
                }
            }
        }

        /// <summary>
        /// Receives product rows as escaped JSON from the route query, as set up by the
        /// QueryProperty attribute.
        /// </summary>
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                // A null value becomes an empty string before unescaping, so the parse below gets
                // a string.
                _content = Uri.UnescapeDataString(value ?? string.Empty);
                OnPropertyChanged();
                try
                {
                    this.InventoryItems.Clear();
                    Helpers.Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs set Content " + _content);
                    var data = HttpResponseHelper.ParseResponseProductDataItems(_content
                        );
                    // The same dispatch as a search: a single row navigates straight on to the
                    // detail page, and several rows fill the list. The returned task is not
                    // awaited because the method completes synchronously.
                    ProcessItemsResponseData(data);
                    
                }
                catch (Exception e)
                {
                    Helpers.Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs set Content Exception " + e.Message);
                }
            }
        }
    }
}
