/*
 * Backs a quick inventory search page. Typing fetches product-name suggestions. A submitted text,
 * a chosen suggestion, a scanned barcode, or a barcode handed over by the camera scan view model
 * fetches product rows. ProcessProductsResponse turns those rows into one of two results: a direct
 * jump to the item detail page when they form one card/stock pair, or a list of InventoryItemModel
 * rows built by ProcessItemList. OnPageAppearing has to run first, because it stores the search
 * bar control and collection view that the other handlers use and subscribes the scanner event
 * that OnPageDisappearing removes. The shared AppSession flags IsProcessingBarcode and
 * IsPageRedirectedNow are swapped with Interlocked so that an overlapping scan or result is
 * dropped instead of being processed twice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MiveRex.WinLssInventory.Controls;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.JsonTemplates;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.NativeControls;
using MiveRex.WinLssInventory.Services;
using WinLSS.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.ViewModels
{
    /// <summary>
    /// Maps the Content query parameter onto the Content property. Setting that property runs
    /// ProcessProductsResponse on the passed JSON, so results can arrive by navigation as well as
    /// by search or scan.
    /// </summary>
    [QueryProperty(nameof(Content), nameof(Content))]
    class QuickInventorySearchViewModel : ViewModelBase
    {
        public AsyncCommand<Entry> OnTextChangedCommand { get; set; }
        public AsyncCommand OnSearchEntrySubmitCommand { get; }
        public AsyncCommand<SearchEntry> OnSearchCancelCommand { get; set; }

        /// <summary>
        /// One-shot flag. OnSuggestionRelease sets it just before writing the chosen name into the
        /// entry. The next OnTextChanged call then resets it and returns early, so writing the text
        /// does not start a new suggestion request for the name just chosen.
        /// </summary>
        private bool SearchEntryIgnoreOnTextChanged = false;

        /// <summary>
        /// Rows shown when a search finds several card/stock pairs. Each search, scan and Content
        /// assignment clears it before new rows are added, and OnPageAppearing also clears it when
        /// AppSession asks for it.
        /// </summary>
        public ObservableCollection<InventoryItemModel> InventoryItems { get; }

        private ObservableCollection<SuggestionItem> _suggestionsItemSource;

        /// <summary>
        /// Assigned only in OnPageAppearing. OnSearchEntrySubmit and OnSuggestionRelease read its
        /// SearchEntry, so they rely on the page having appeared first.
        /// </summary>
        private SearchBarControl SearchBarControl1;

        public AsyncCommand<SearchBarControl> OnPageAppearingCommand { get; }

        public AsyncCommand OnPageDisappearingCommand { get; }
        public AsyncCommand GoToConfirmSendPageCommand { get; set; }

        /// <summary>
        /// This command and OnTextChangedCommand wrap the same OnTextChanged handler, so either
        /// binding gives the same suggestion behaviour.
        /// </summary>
        public AsyncCommand<Entry> OnSearchBarTextChangedCommand { get; }

        public AsyncCommand ItemCountEntryOnSubmitCommand { get; }

        public AsyncCommand GoToCameraScanItemPageCommand { get; set; }

        public AsyncCommand<string> OnSearchSubmittedCommand { get; }

        public AsyncCommand OnGoBackCommand { get; }

        public AsyncCommand<InventoryItemModel> OnItemPressedCommand { get; }

        public AsyncCommand<InventoryItemModel> OnItemReleasedCommand { get; }

        public AsyncCommand<SuggestionItem> OnSuggestionPressedCommand { get; }

        public AsyncCommand<SuggestionItem> OnSuggestionReleasedCommand { get; }

        /// <summary>
        /// The handlers mostly change this collection in place with Clear and Add, which the
        /// ObservableCollection reports itself. The setter's notification matters only when the
        /// whole collection is replaced.
        /// </summary>
        public ObservableCollection<SuggestionItem> SuggestionsItemSource
        {
            get { return _suggestionsItemSource; }
            set
            {
                _suggestionsItemSource = value;
                OnPropertyChanged(nameof(SuggestionsItemSource));
            }
        }
        /// <summary>
        /// Its height is the only thing that shows or hides the suggestion list. Code sets it to 0
        /// to hide the list, or to 35 per suggestion with a cap of 280 in OnTextChanged.
        /// </summary>
        public CollectionView SuggestionsCollectionView { get; set; }

        public AsyncCommand<string> OnSuggestionChosenCommand { get; set; }

        /// <summary>
        /// All commands are created here. ItemsProcessedCount starts at "0" until OnPageAppearing
        /// shows the cached count and then the count from the server.
        /// </summary>
        public QuickInventorySearchViewModel()
        {
            InventoryItems = new ObservableCollection<InventoryItemModel>();
            OnGoBackCommand = new AsyncCommand(OnGoBack);
            OnSearchSubmittedCommand = new AsyncCommand<string>(OnSearchSubmitted);
            OnPageAppearingCommand = new AsyncCommand<SearchBarControl>(OnPageAppearing);
            OnPageDisappearingCommand = new AsyncCommand(OnPageDisappearing);
            GoToConfirmSendPageCommand = new AsyncCommand(GoToReviewDosagePage);
            OnSearchBarTextChangedCommand = new AsyncCommand<Entry>(OnTextChanged);
            ItemCountEntryOnSubmitCommand = new AsyncCommand(ItemCountEntryOnSubmit);
            ItemsProcessedCount = "0";
            OnItemPressedCommand = new AsyncCommand<InventoryItemModel>(OnItemPressed);
            OnItemReleasedCommand = new AsyncCommand<InventoryItemModel>(OnItemReleased);
            GoToCameraScanItemPageCommand = new AsyncCommand(GoToCameraScanItemPage);
            OnSuggestionChosenCommand = new AsyncCommand<string>(OnSuggestionChosen);
            OnSearchCancelCommand = new AsyncCommand<SearchEntry>(OnSearchCancel);

            _suggestionsItemSource = new ObservableCollection<SuggestionItem>();
            OnSuggestionPressedCommand = new AsyncCommand<SuggestionItem>(OnSuggestionPressed);
            OnSuggestionReleasedCommand = new AsyncCommand<SuggestionItem>(OnSuggestionRelease);

            OnTextChangedCommand = new AsyncCommand<Entry>(OnTextChanged);
            OnSearchEntrySubmitCommand = new AsyncCommand(OnSearchEntrySubmit);
        }

        /// <summary>
        /// The clearing is queued to the main thread and not awaited. The returned task is
        /// therefore already complete before the entry text is actually emptied.
        /// </summary>
        public Task OnSearchCancel(SearchEntry searchEntry)
        {
            Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
            {
                searchEntry.Text = "";
                IsCancelSearchButtonVisible = false;
            });
            return Task.CompletedTask;
        }

        /// <summary>
        /// A press only logs (see OnItemPressed); the release is what opens the detail page. The
        /// JSON it passes was stored on the row by ProcessItemList.
        /// </summary>
        public Task OnItemReleased(InventoryItemModel inventoryItemModel)
        {
            Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnItemReleased " + inventoryItemModel.ItemName);

            // The JSON detail string goes escaped into the query, where the detail page reads it
            // as Content.
            NavigationHelper.GoToPage("QuickInventoryItemDetailPage?Content=" + Uri.EscapeDataString(inventoryItemModel.ConfirmSendPageDetailString), true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The suggestion list is hidden and then the entry's current text is searched. The hide is
        /// queued to the main thread without waiting, so the search request can start before the
        /// list is cleared. Exceptions are logged, not rethrown.
        /// </summary>
        private async Task OnSearchEntrySubmit()
        {
            try
            {
                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                {
                    SuggestionsItemSource.Clear();
                    SuggestionsCollectionView.HeightRequest = 0;
                });

                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnSearchEntrySubmit this.SearchBarControl1.SearchEntry.Text " + SearchBarControl1.SearchEntry.Text + " \n");

                await OnSearchSubmitted(SearchBarControl1.SearchEntry.Text);
            }
            catch (Exception exc)
            {
                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnSearchEntrySubmit Exception: " + exc.Message);
            }
        }

        /// <summary>
        /// Intentionally has no effect beyond logging. Navigation happens on release.
        /// </summary>
        public Task OnItemPressed(InventoryItemModel inventoryItemModel)
        {
            Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnItemPressed");
            return Task.CompletedTask;
        }

        /// <summary>
        /// The platform keyboard service hides the keyboard, and then the chosen value goes through
        /// the same search path as a typed submit. Failures are logged only.
        /// </summary>
        private async Task OnSuggestionChosen(string suggestionValue)
        {
            try
            {
                DependencyService.Get<IKeyboardHelper>().HideKeyboard();

                Debug.WriteString("[winlss] OnSuggestionChosen autoCompleteEdit.Text " + suggestionValue + " \n");
                await OnSearchSubmitted(suggestionValue);
            }
            catch (Exception exc)
            {
                Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSuggestionChosen Exception: " + exc.Message);
            }
        }

        /// <summary>
        /// The alert runs on the main thread. IsAlertShowing stays true while the alert is open,
        /// and OnBarcodeScanned skips processing while it is set. The method is async void, so
        /// callers continue without waiting for the alert to close.
        /// </summary>
        public async void DisplayProductNotFoundAlert()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                AppSession.IsAlertShowing = true;
                await Application.Current.MainPage.DisplayAlert(Properties.Resources.Alert, Properties.Resources.UnknownCode, "ok");
                AppSession.IsAlertShowing = false;
            });
        }

        /// <summary>
        /// Same pattern as the not-found alert. It is shown by OnBarcodeScanned when the GTIN
        /// request does not report success.
        /// </summary>
        public async void DisplayHttpErrorAlert()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                AppSession.IsAlertShowing = true;
                await Application.Current.MainPage.DisplayAlert(Properties.Resources.Alert, Properties.Resources.HttpError, "ok");
                AppSession.IsAlertShowing = false;
            });
        }

        /// <summary>
        /// The order matters. First the controls are stored, an optional clear is done and cached
        /// values are shown. Next the scanner is subscribed and any barcode left by the camera page
        /// is processed. Last the dosage item count is refreshed from the server. The two delays
        /// space this work out behind the page animation.
        /// </summary>
        public async Task OnPageAppearing(SearchBarControl searchBarControl1)
        {
            SearchBarControl1 = searchBarControl1;
            SuggestionsCollectionView = searchBarControl1.CollectionViewPublic;

            // A one-shot request set elsewhere in the app. The list is emptied and the flag reset,
            // so later appearances keep their results until the flag is set again.
            if (AppSession.Instance.ClearSearchPage) // quick fix for baguvix
            {
                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnPageAppearing this.InventoryItems.Clear()");
                InventoryItems.Clear();
                AppSession.Instance.ClearSearchPage = false;
            }

            // The camera button follows the scanning setting each time the page appears, so a
            // change made on another page shows up here.
            IsCameraButtonVisible = ApplicationSettings.IsCameraUsedForScanning;

            StackLayoutSpinningIconVisibility = false;
            // The last cached count is shown at once. The server value written at 229 replaces it
            // if the request succeeds.
            ItemsProcessedCount = AppSession.Instance.CachedCountOfItemsInDosage.ToString();
            Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnPageAppearing");

            // Paired with the matching unsubscription in OnPageDisappearing, so scans reach this
            // view model only while its page is shown.
            Scanner.Instance.BarcodeScanned += OnBarcodeScanned;

            await Task.Delay(200); // to prevent frame drop on page animation

            try // to workaround baguvix segmentation fault
            {
                // The camera scan view model leaves a barcode in this static field. It is copied
                // into the scanner and processed as if it had been scanned, then the field is
                // reset so it is handled once.
                if (CameraItemScanViewModel.BarcodeFromCameraItemScanViewModel != null)
                {
                    Debug.WriteString("[winlss] InventorySearchViewModel.cs OnPageDisappearing BarcodeFromCameraItemScanViewModel not null");
                    Scanner.Instance.Barcode = CameraItemScanViewModel.BarcodeFromCameraItemScanViewModel;
                    OnBarcodeScanned(null, null); // passing null so we can overload the method and distinguish if its cam barcode or regular barcode
                    CameraItemScanViewModel.BarcodeFromCameraItemScanViewModel = null;
                }
            }
            catch (Exception exc)
            {
                Debug.WriteString("[winlss] InventorySearchViewModel.cs OnPageAppearing 2 exception " + exc.Message);
            }

            await Task.Delay(300); // to prevent frame drop on page animation

            // get items count in dosage when page apearing, no need for inventory

            try
            {
                var http = new HttpHelper();
                // An empty search value with the dosage/itemscount endpoint asks for the count
                // only. Any failure, including bad JSON, is caught below and the cached count
                // stays on screen.
                var response = await http.GetDataWithApiKey(AppSession.Instance.Token, "", "dosage/itemscount", null, true);
                ServerItemsCountResponse apiResponse = JsonConvert.DeserializeObject<ServerItemsCountResponse>(response);

                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnPageAppearing dosage/itemscount responseString -> " + response);

                ItemsProcessedCount = apiResponse.ItemsCount.ToString();

                // Caching the count lets the next appearance show it immediately at 195, before
                // this request completes again.
                AppSession.Instance.CachedCountOfItemsInDosage = apiResponse.ItemsCount;
            }
            catch (Exception exc)
            {
                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnPageAppearing InventorySearchViewModel.cs exception " + exc.Message);
            }

            // Resetting again here covers the case where the earlier block threw before its own
            // reset. Without it, a stale camera barcode would be processed again on the next
            // appearance.
            CameraItemScanViewModel.BarcodeFromCameraItemScanViewModel = null;
        }

        /// <summary>
        /// Intentionally empty. The suggestion is acted on in OnSuggestionRelease.
        /// </summary>
        public Task OnSuggestionPressed(SuggestionItem item)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The entry shows the chosen name, the suggestion list is hidden, and then a full search
        /// runs for that name. The UI update is queued to the main thread, while the search starts
        /// right away.
        /// </summary>
        public async Task OnSuggestionRelease(SuggestionItem item)
        {
            try
            {
                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // Set before Text is assigned, so the OnTextChanged call that follows this
                        // change returns early instead of fetching suggestions for the chosen
                        // name.
                        SearchEntryIgnoreOnTextChanged = true;
                        SearchBarControl1.SearchEntry.Text = item.Name;
                        SuggestionsItemSource.Clear();
                        SuggestionsCollectionView.HeightRequest = 0;
                    }
                    catch (Exception exc)
                    {
                        Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSuggestionRelease1 Exception: " + exc.Message);
                    }
                });

                Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSuggestionRelease autoCompleteEdit.Text " + item.Name + " \n");
                // Searches with item.Name directly rather than reading the entry back, so the
                // result does not depend on whether the queued UI update has already run.
                await OnSearchSubmitted(item.Name);
            }
            catch (Exception exc)
            {
                Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSuggestionRelease Exception: " + exc.Message);
            }
        }

        /// <summary>
        /// Only logs. No count handling is done on submit.
        /// </summary>
        public Task ItemCountEntryOnSubmit()
        {
            Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ItemCountEntryOnSubmit");

            return Task.CompletedTask;
        }

        /// <summary>
        /// Fetches suggestions for the entry's current text. It shows them only if the text has not
        /// changed while the request was pending. Empty text and failed requests both end with an
        /// empty list and a list height of 0.
        /// </summary>
        public async Task OnTextChanged(Entry entry1)
        {
            if (SearchEntryIgnoreOnTextChanged)
            {
                SearchEntryIgnoreOnTextChanged = false;
                return;
            }

            try
            {
                Debug.WriteString($"[winlss] QuickInventorySearchViewModel.cs OnSearchBarTextChanged this.SuggestionsItemSource.Count {SuggestionsItemSource.Count}");
                // Diacritics are removed before the request and again before the stale check at
                // 342, so both sides of that comparison are normalised the same way.
                var searchValue = Strings.RemoveDiacritics(entry1.Text);

                // The cancel button is visible exactly when the normalised text is non-empty.
                if (searchValue.Length == 0)
                {
                    IsCancelSearchButtonVisible = false;
                }
                else
                {
                    IsCancelSearchButtonVisible = true;
                }

                var newItems = new List<SuggestionItem>();

                // No request is made for empty text. newItems stays empty, so the main-thread
                // block below clears the list and sets its height to 0.
                if (searchValue != "")
                {
                    var http = new HttpHelper();
                    var httpStatus = new OptionalParam<bool>();
                    // httpStatus is filled in by the call. If it reports failure, newItems stays
                    // empty and any current suggestions are cleared below.
                    var response = await http.GetDataWithApiKey(AppSession.Instance.Token, searchValue, "product", httpStatus, true);

                    if (httpStatus.IsSuccess)
                    {
                        Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnSearchBarTextChanged GET procuct result -> " + response + " \n");

                        Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnSearchBarTextChanged result " + response);
                        try
                        {

                            var apiResponse = JsonConvert.DeserializeObject<List<ServerProductResponseDataItem>>(response);

                            // Filtering comes before names are collected. A name whose rows all
                            // have quantity 0 gives no suggestion when the hide setting is on.
                            if (ApplicationSettings.IsHideZeroQuantitytItemsActive)
                            {
                                apiResponse = apiResponse.Where(item => item.Quantity > 0).ToList();
                            }

                            // Several rows of one product, such as different lots or stocks,
                            // produce one suggestion. For example, rows named A, A and B give two
                            // suggestions, A and B.
                            var uniqueNames = apiResponse.Select(item => item.Name).Distinct().ToList();

                            foreach (var name in uniqueNames)
                            {
                                Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchBarTextChanged suggestion name -> " + name);
                                newItems.Add(new SuggestionItem(name));
                            }
                        }
                        catch (Exception exc)
                        {
                            Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnSearchBarTextChanged JsonConvert exception " + exc.Message + " ");
                        }
                    }
                }

                // A newer text has been typed meanwhile; its own request fills the list.
                if (Strings.RemoveDiacritics(entry1.Text) != searchValue)
                {
                    return;
                }

                // The clear and the adds run together on the main thread, so batches never mix.
                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                {
                    SuggestionsItemSource.Clear();
                    for (int i = 0; i < newItems.Count; i++)
                    {
                        SuggestionsItemSource.Add(newItems[i]);
                        Debug.WriteString("[winlss] InventorySearchViewModel.cs OnSearchBarTextChanged added item to name -> " + newItems[i].Name);
                    }

                    // Each suggestion takes 35 units of height, capped at 280. For example, 3
                    // suggestions give 105, 8 give exactly 280, 10 would give 350 and are capped
                    // at 280, and 0 give 0, which hides the list.
                    int newSuggestionsCollectionViewHeight = (SuggestionsItemSource.Count * 35 <= 280) ? SuggestionsItemSource.Count * 35 : 280;

                    SuggestionsCollectionView.HeightRequest = newSuggestionsCollectionViewHeight;
                });
            }
            catch (Exception exc)
            {
                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnSearchBarTextChanged Exception" + exc.Message);
            }
        }

        /// <summary>
        /// Turns a response with several card/stock pairs into list rows. Each row uses the pair's
        /// row with the earliest parsable expiration as its representative and shows the pair's
        /// summed quantity. It resets IsPageRedirectedNow when done, so the caller's own reset is
        /// only a repeat.
        /// </summary>
        void ProcessItemList(List<ServerProductResponseDataItem> items)
        {
            // we need to transfer one item into item in catelogue and cumulate quantities for each unique stockNo and lssCardId

            try
            {
                Debug.WriteString($"[winlss] QuickInventorySearchViewModel.cs ProcessItemList quick count {items.Count}");

                // Maps each card id to its distinct stock numbers. For example, rows (card 7,
                // stock 1), (7, 1), (7, 2) and (9, 1) give {7: [1, 2], 9: [1]}, which means three
                // list rows.
                var filteredItems = items
                    .GroupBy(item => item.LssCardId)
                    .ToDictionary(
                        group => group.Key,
                        group => group.Select(item => item.StockNo).Distinct().ToList()
                    );

                // The GTIN cache is cleared once, so after the loops it holds the GTINs of every
                // listed pair.
                QuickInventoryItemDetailCache.GTINs.Clear();
                foreach (var keyValuePairItem in filteredItems)
                {
                    foreach (var stockNumberInLoop in keyValuePairItem.Value)
                    {
                        Debug.WriteString($"[winlss] QuickInventorySearchViewModel.cs ProcessItemList {keyValuePairItem.Key}");

                        // The first row of the pair is kept as the fallback representative for
                        // when no expiration in the pair parses.
                        ServerProductResponseDataItem linqFirstItem = items.Where(linqItem =>
                               linqItem.LssCardId == keyValuePairItem.Key && linqItem.StockNo == stockNumberInLoop).FirstOrDefault();

                        // Collects all rows of the same pair. They supply the quantity sum, the
                        // GTINs and the expiration comparison.
                        var itemsListForQuantity = items.Where(linqItem =>
                              linqItem.LssCardId == keyValuePairItem.Key && linqItem.StockNo == stockNumberInLoop).ToList();

                        ServerProductResponseDataItem serverProductResponseDataItemNajskorsiDatumExspiracie = null;

                        // DateTime.MinValue marks "no date chosen yet". The first parsable date
                        // replaces it.
                        DateTime najskorsiDatumExspiracie = DateTime.MinValue;

                        // A date that cannot be parsed is skipped. Of the parsable dates, the first
                        // and then each one earlier than the running value replaces the chosen
                        // item. With no parsable date the fallback below uses the first item of
                        // the pair.
                        foreach (var stockItem in itemsListForQuantity)
                        {
                            try
                            {
                                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessItemList expiration " + stockItem.Expiration);

                                if (DateTime.TryParse(stockItem.Expiration, out DateTime parsedDate))
                                {
                                    // You now have a valid DateTime object

                                    Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessItemList parsedDate expiration " + parsedDate.ToString());

                                    // Seeds the running minimum with the first parsable date. For
                                    // that same row the comparison at 424 is then false, so it is
                                    // not chosen twice.
                                    if (najskorsiDatumExspiracie == DateTime.MinValue)
                                    {
                                        najskorsiDatumExspiracie = parsedDate;
                                        serverProductResponseDataItemNajskorsiDatumExspiracie = stockItem;
                                    }

                                    if (parsedDate < najskorsiDatumExspiracie)
                                    {
                                        najskorsiDatumExspiracie = parsedDate;
                                        serverProductResponseDataItemNajskorsiDatumExspiracie = stockItem;
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessItemList foreach (ServerProductResponseDataItem stockItem in itemsListForQuantity) Exception : " + exc.Message + "  ");
                            }
                        }

                        // Hit when every expiration in the pair was empty or unparsable. The
                        // pair's first row then represents it.
                        if (serverProductResponseDataItemNajskorsiDatumExspiracie == null)
                        {
                            serverProductResponseDataItemNajskorsiDatumExspiracie = linqFirstItem;
                        }


                        // Expiration was turned from null into "" in ProcessProductsResponse, so
                        // this ToString call has a string to work on.
                        Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessItemList najskorsiDatumExspiracie " + serverProductResponseDataItemNajskorsiDatumExspiracie.Expiration.ToString());

                        // Sums the quantities of all rows of the pair. For example, 3, 0 and 5
                        // give 8, which is shown as "8 ks" unless the hide-count setting is on.
                        int quantitySum = itemsListForQuantity.Sum(item => item.Quantity);

                        // The GTINs of every row of the pair go into the shared cache that was
                        // cleared before the loops.
                        itemsListForQuantity.ForEach(item =>
                        {
                            item.GTINs.ForEach(gtin => QuickInventoryItemDetailCache.GTINs.Add(gtin));
                        });

                        // A non-zero sum, negative included, always keeps the row. A zero sum
                        // keeps it only while the hide-zero setting is off. For example, a sum of
                        // 0 with the setting on adds no row.
                        if ((quantitySum != 0) || !ApplicationSettings.IsHideZeroQuantitytItemsActive)
                        {
                            // The title comes from the representative row, and the code is Rzl
                            // followed by Code. The quantity text is empty when the hide-count
                            // setting is on. The stock label is the resource text followed by "č."
                            // and the stock number.
                            InventoryItemModel item = new InventoryItemModel(serverProductResponseDataItemNajskorsiDatumExspiracie.Name, serverProductResponseDataItemNajskorsiDatumExspiracie.Suplement, serverProductResponseDataItemNajskorsiDatumExspiracie.Rzl + serverProductResponseDataItemNajskorsiDatumExspiracie.Code,

                        ApplicationSettings.IsHideCountOfAllItemsActive ? "" : quantitySum.ToString() + " ks", Properties.Resources.WarehouseText + " č. " + serverProductResponseDataItemNajskorsiDatumExspiracie.StockNo.ToString());

                            // quantity - first x - amount of items in quick inventory mode
                            // total amount of products
                            // additional info about detail page - hidden - sum of all item quantities - amount of items
                            if (ApplicationSettings.IsDisplayAllItemsCountsActive)
                            {
                                // Only with this setting does the representative's own Quantity
                                // become the pair's sum. AdditionalQuantityInfo gets the sum in
                                // every case, so the detail page has the total either way.
                                serverProductResponseDataItemNajskorsiDatumExspiracie.Quantity = quantitySum;
                            }

                            serverProductResponseDataItemNajskorsiDatumExspiracie.AdditionalQuantityInfo = quantitySum;

                            // The snapshot is taken after the quantity fields were set, so the
                            // detail page opened by OnItemReleased sees the summed values.
                            item.ConfirmSendPageDetailString = JsonConvert.SerializeObject(serverProductResponseDataItemNajskorsiDatumExspiracie);
                            InventoryItems.Add(item);
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessItemList Exception: " + exc.Message + " ");
            }

            // Runs after the try/catch, so the redirect flag is released even when building the
            // list throws.
            Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);
        }

        /// <summary>
        /// Undoes the subscription from OnPageAppearing, so scans made on other pages do not reach
        /// this view model.
        /// </summary>
        public Task OnPageDisappearing()
        {
            Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnPageDisappearing");

            Scanner.Instance.BarcodeScanned -= OnBarcodeScanned;

            return Task.CompletedTask;
        }

        /// <summary>
        /// Navigation is handed to NavigationHelper, and the returned task is complete at once.
        /// </summary>
        public Task GoToReviewDosagePage()
        {
            NavigationHelper.GoToPage("ReviewDosagePage", true);
            return Task.CompletedTask;
        }

        public Task GoToCameraScanItemPage()
        {
            NavigationHelper.GoToPage("CameraItemScanPage", true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Kept as a string for display. It is set to "0", to the cached count, or to the server
        /// count.
        /// </summary>
        string _itemsProcessedCount;
        public string ItemsProcessedCount
        {
            get => _itemsProcessedCount;
            set => SetProperty(ref _itemsProcessedCount, value);
        }
        /// <summary>
        /// Interlocked.Exchange writes 1 and returns the previous value. A 1 means another call is
        /// already processing a result, so this one is dropped. Every path below writes 0 back: the
        /// three branches and the catch.
        /// </summary>
        private Task ProcessProductsResponse(string response)
        {
            if (Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 1) == 1)
            {
                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessProductsResponse return blocked");
                return Task.CompletedTask;
            }

            Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessProductsResponse GET procuct/lot/expiration result -> " + response + " \n");
            StackLayoutSpinningIconVisibility = false;

            // Deserialize the JSON response into a list of desired item in items

            try
            {
                var items = JsonConvert.DeserializeObject<List<ServerProductResponseDataItem>>(response);

                // Null expirations become "", so later code that calls Expiration.ToString works.
                // DateTime.TryParse simply rejects "".
                items = items.Select(item =>
                {
                    if (item.Expiration == null)
                    {
                        item.Expiration = "";
                    }

                    return item;
                }).ToList();

                // Filtering comes before grouping. If every row has quantity 0 and the setting is
                // on, no group is left and the empty case below runs.
                if (ApplicationSettings.IsHideZeroQuantitytItemsActive)
                {
                    items = items.Where(x => x.Quantity > 0).ToList(); // all items
                }

                // Group and sort items
                var filteredItems = items.GroupBy(item => item.LssCardId)
                                        .ToDictionary(
                                            group => group.Key,
                                            group => group.Select(item => item.StockNo).Distinct().ToList()
                                        );

                // Which branch runs below depends only on the grouped pairs. It is nothing, a
                // single card with a single stock, or anything larger.
                StackLayoutSpinningIconVisibility = false;

                // handle edge cases
                if (filteredItems.Count == 0)
                {
                    // nothing to display
                    Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessProductsResponse filteredItems.Count == 0");
                    // No rows survived, so there is no navigation and no list. The callers cleared
                    // InventoryItems before calling, so the page stays empty.
                    Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);

                }
                else if (filteredItems.Count == 1 && filteredItems.Values.First().Count == 1)
                {
                    // obidva počty sú iba jednotkové a teda izba jeden výsledok je možný, pre istotu ich ale (kvôli diakritike) porovná aj na strane čítačky
                    Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs filteredItems.Count == 1");
                    // Every row belongs to the same card/stock pair, so the earliest-expiry row is
                    // picked and the detail page opens directly. For example, two lots with
                    // quantities 2 and 4 give AdditionalQuantityInfo 6.
                    Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs filteredItems.Values.First().Count == 1");
                    ServerProductResponseDataItem najskorsiDatumExspiracie = null;
                    DateTime najskorsiDatumExspiracieDatum = DateTime.MinValue;

                    // The GTIN cache is rebuilt from every row of the single pair, so the detail
                    // page sees all of its GTINs.
                    QuickInventoryItemDetailCache.GTINs.Clear();

                    foreach (ServerProductResponseDataItem item in items)
                    {
                        Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessProductsResponse expiration " + item.Expiration);

                        if (DateTime.TryParse(item.Expiration, out DateTime parsedDate))
                        {
                            // You now have a valid DateTime object

                            Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessProductsResponse parsedDate expiration " + parsedDate.ToString());

                            // Uses the same seeding as in ProcessItemList. The first parsable date
                            // is taken, and each later earlier date replaces it.
                            if (najskorsiDatumExspiracieDatum == DateTime.MinValue)
                            {
                                najskorsiDatumExspiracieDatum = parsedDate;
                                najskorsiDatumExspiracie = item;
                            }

                            if (parsedDate < najskorsiDatumExspiracieDatum)
                            {
                                najskorsiDatumExspiracieDatum = parsedDate;
                                najskorsiDatumExspiracie = item;
                            }
                        }

                        item.GTINs.ForEach(gtin => QuickInventoryItemDetailCache.GTINs.Add(gtin));
                    }

                    if (najskorsiDatumExspiracie == null)
                    {
                        // If no row had a parsable date, the first row is used. The list is
                        // known to be non-empty here because one group exists.
                        najskorsiDatumExspiracie = items[0];
                    }

                    // As in ProcessItemList, Quantity holds the total only with this setting,
                    // while AdditionalQuantityInfo holds it in every case.
                    if (ApplicationSettings.IsDisplayAllItemsCountsActive)
                    {
                        najskorsiDatumExspiracie.Quantity = items.Sum(item => item.Quantity);
                    }

                    najskorsiDatumExspiracie.AdditionalQuantityInfo = items.Sum(item => item.Quantity);

                    var newContent = JsonConvert.SerializeObject(najskorsiDatumExspiracie);
                    Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessProductsResponse GoToSingleItemPage");
                    Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessProductsResponse " + newContent);
                    // The serialized item goes escaped into the query string. The Content setter
                    // of the receiving view model unescapes it.
                    NavigationHelper.GoToPageWithoutThreadSafety("QuickInventoryItemDetailPage?Content=" + Uri.EscapeDataString(newContent), true);
                    // Released right after navigation is requested, so a later scan or search on
                    // the returning page can be processed.
                    Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);
                }
                else
                {
                    // More than one card, or one card with several stocks, leads to a list of
                    // rows, one per card/stock pair.
                    ProcessItemList(items);
                    Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);

                }
            }
            catch (Exception exc)
            {
                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs ProcessProductsResponse exception " + exc.Message + " ");
                // Releases the flag on failure, for example when the JSON does not deserialize, so
                // the next search is not blocked.
                Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);
            }

            // All work above is synchronous, so the returned task is already complete.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shown when a barcode is neither a DataMatrix nor an EAN-13 code. It follows the same
        /// IsAlertShowing pattern as the other alerts.
        /// </summary>
        public async void DisplayUnsupportedBarcodeFormatAlert()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                AppSession.IsAlertShowing = true;
                await Application.Current.MainPage.DisplayAlert(Properties.Resources.Alert, Properties.Resources.UnsupportedBarcodeFormat, "ok");
                AppSession.IsAlertShowing = false;
            });
        }

        /// <summary>
        /// Handles a hardware scan, or a camera barcode replayed by OnPageAppearing. The incoming
        /// value is read from Scanner.Instance.Barcode, not from the event arguments.
        /// Interlocked.Exchange lets only one scan run at a time: if the previous value was 1, this
        /// call returns at once.
        /// </summary>
        protected async void OnBarcodeScanned(object sender, EventArgs e)
        {
            if (Interlocked.Exchange(ref AppSession.Instance.IsProcessingBarcode, 1) == 1)
            {
                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnBarcodeScanned IsBarcodeScannedNow already 1");
                return;
            }

            // The suggestions are hidden for every accepted scan, even when an alert is open and
            // the barcode is then ignored.
            Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
            {
                SuggestionsItemSource.Clear();
                SuggestionsCollectionView.HeightRequest = 0;
            });

            // While any alert is open the scan is ignored. The flag is still released at 732.
            if (!AppSession.IsAlertShowing)
            {
                try
                {
                    var barcode = Scanner.Instance?.Barcode;
                    string response = "";

                    Debug.WriteString($"[winlss] QuickInventorySearchViewModel.cs OnBarcodeScanned barcode.Text {barcode.Text} ");
                    Debug.WriteString($"[winlss] QuickInventorySearchViewModel.cs OnBarcodeScanned barcode.BarcodeType {barcode.BarcodeType} ");

                    Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                    {
                        DependencyService.Get<IKeyboardHelper>().HideKeyboard();
                    });

                    InventoryItems.Clear();

                    string gtinToProcess = "";

                    // Both spellings are accepted for each format. Whichever branch runs, the GTIN
                    // cache then holds exactly the one GTIN being looked up.
                    if (barcode.BarcodeType == "DATAMATRIX" || barcode.BarcodeType == "DATA_MATRIX")
                    {
                        // The product code parsed from the DataMatrix text is the GTIN that is
                        // cached and looked up.
                        var dataMatrix = DataMatrixCode.ParseDataMatrix(barcode.Text);
                        QuickInventoryItemDetailCache.GTINs.Clear();
                        QuickInventoryItemDetailCache.GTINs.Add(dataMatrix.ProductCode);
                        gtinToProcess = dataMatrix.ProductCode;
                    }
                    else if (barcode.BarcodeType == "EAN13" || barcode.BarcodeType == "EAN_13")
                    {
                        QuickInventoryItemDetailCache.GTINs.Clear();
                        // For EAN-13 the scanned text itself is the GTIN.
                        QuickInventoryItemDetailCache.GTINs.Add(barcode.Text);

                        gtinToProcess = barcode.Text;
                    }
                    else
                    {
                        // Any other format gets an alert, and the flag is released before the
                        // early return, because the release at 732 is skipped.
                        DisplayUnsupportedBarcodeFormatAlert();
                        Interlocked.Exchange(ref AppSession.Instance.IsProcessingBarcode, 0);
                        return;
                    }

                    // The spinner stays on until 731, or until ProcessProductsResponse turns it
                    // off.
                    StackLayoutSpinningIconVisibility = true;

                    var httpStatus = new OptionalParam<bool>();

                    var http = new HttpHelper();

                    response = await http.GetDataWithApiKey(AppSession.Instance.Token, gtinToProcess, "gtin", httpStatus, true);

                    // Cleared again after the request, so rows added while it was pending are
                    // dropped before the new result is processed.
                    InventoryItems.Clear();

                    // A literal "[]" body means the request succeeded but nothing matched, which
                    // gives the not-found alert. Any other successful body is processed. A request
                    // that fails gives the HTTP error alert.
                    if (httpStatus.IsSuccess && response != "[]")
                    {
                        Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnBarcodeScanned this.ProcessProductsResponse(response) " + response + " 2");
                        await ProcessProductsResponse(response);
                    }
                    else if (httpStatus.IsSuccess && response == "[]")
                    {
                        Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnBarcodeScanned cant do this.ProcessProductsResponse(response) 2");
                        DisplayProductNotFoundAlert();
                    }
                    else
                    {
                        DisplayHttpErrorAlert();
                    }
                }
                catch (Exception exc)
                {
                    Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnBarcodeScanned Exceiption: " + exc.Message + " ");
                    StackLayoutSpinningIconVisibility = false;
                    // Also releases the flag here. The code after the catch releases it again,
                    // which changes nothing.
                    Interlocked.Exchange(ref AppSession.Instance.IsProcessingBarcode, 0);
                }
            }

            Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnBarcodeScanned done");
            StackLayoutSpinningIconVisibility = false;
            Interlocked.Exchange(ref AppSession.Instance.IsProcessingBarcode, 0);
        }

        /// <summary>
        /// ".." is a relative Shell route that goes back one level.
        /// </summary>
        public Task OnGoBack()
        {
            NavigationHelper.GoToPage("..", true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Searches product rows for the text with its diacritics removed. The raw response goes to
        /// ProcessProductsResponse, which deserializes it again. A failed request shows no alert
        /// and only turns the spinner off.
        /// </summary>
        private async Task OnSearchSubmitted(string searchValue)
        {
            try
            {
                searchValue = Strings.RemoveDiacritics(searchValue);

                InventoryItems.Clear();
                StackLayoutSpinningIconVisibility = true;
                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnSearchSubmitted  " + searchValue + " \n");

                var http = new HttpHelper();
                var httpStatus = new OptionalParam<bool>();
                var response = await http.GetDataWithApiKey(AppSession.Instance.Token, searchValue, "product", httpStatus, true);
                InventoryItems.Clear();
                StackLayoutSpinningIconVisibility = true;

                if (httpStatus.IsSuccess)
                {
                    Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnSearchSubmitted GET procuct result -> " + response + " \n");

                    Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnSearchSubmitted result " + response);
                    try
                    {
                        // A body that cannot be parsed throws here and is caught below, before
                        // ProcessProductsResponse is reached.
                        var parsedItems = JsonConvert.DeserializeObject<List<ServerProductResponseDataItem>>(response);
                        await ProcessProductsResponse(response);
                    }
                    catch (Exception exc)
                    {
                        Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnSearchSubmitted JsonConvert exception " + exc.Message + " ");
                    }
                }

                // Runs after both success and failure of the request, so the spinner does not stay
                // on. The outer catch does not turn it off.
                StackLayoutSpinningIconVisibility = false;
            }
            catch (Exception exc)
            {
                Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs OnSearchSubmitted Exception " + exc.Message);
            }
        }

        /// <summary>
        /// Bound to the loading indicator. It is turned on when a search or scan starts and off
        /// once the result is handled.
        /// </summary>
        private bool _stackLayoutSpinningIconVisibility;
        public bool StackLayoutSpinningIconVisibility
        {
            get { return _stackLayoutSpinningIconVisibility; }
            set
            {
                SetProperty(ref _stackLayoutSpinningIconVisibility, value);
            }
        }

        string _content;
        bool _isCancelSearchButtonVisible;
        bool _isCameraButtonVisible;

        /// <summary>
        /// The value is unescaped, with null treated as empty, and then processed as a product-rows
        /// JSON array. The result is either a single-item navigation or a list, as for a search.
        /// The returned task is not awaited, but the processing is synchronous, so it has finished
        /// when the setter returns.
        /// </summary>
        public string Content
        {
            get => _content;
            set
            {
                _content = Uri.UnescapeDataString(value ?? string.Empty);
                OnPropertyChanged(nameof(Content));

                try
                {
                    InventoryItems.Clear();
                    Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs set Content " + _content);

                    ProcessProductsResponse(_content);
                }
                catch (Exception exc)
                {
                    Debug.WriteString("[winlss] QuickInventorySearchViewModel.cs set Content Exception " + exc.Message);
                }
            }
        }

        /// <summary>
        /// Bound to the cancel button of the search entry. OnTextChanged and OnSearchCancel set it.
        /// </summary>
        public bool IsCancelSearchButtonVisible
        {
            get { return _isCancelSearchButtonVisible; }
            set
            {
                SetProperty(ref _isCancelSearchButtonVisible, value);
            }
        }

        /// <summary>
        /// Set on each appearance from the camera-scanning setting.
        /// </summary>
        public bool IsCameraButtonVisible
        {
            get { return _isCameraButtonVisible; }
            set
            {
                SetProperty(ref _isCameraButtonVisible, value);
            }
        }
    }
}
