/*
 * Backs a quick-inventory detail page that shows one product, lets the user change the counted
 * quantity, and posts that count to the server's dosage endpoint. A product arrives as escaped
 * JSON through the Content query property. The Content setter fills the display properties and the
 * dataItem object. Scanner events, the save button, the quantity entry's return key and the back
 * command all lead to SaveNewItemQuantity, which posts the values its callers copied into the
 * Actual fields beforehand. Two integer flags on AppSession.Instance, IsProcessingBarcode and
 * IsPageRedirectedNow, are swapped with Interlocked.Exchange so that overlapping scans and saves
 * don't run at once. QuickInventoryItemDetailCache.GTINs holds the code of the product on screen,
 * so scanning that code again only raises the count.
 */
using MiveRex.WinLssInventory.JsonTemplates;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.Helpers;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Globalization;
using System;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.ObjectModel;
using WinLSS.Helpers;

namespace MiveRex.WinLssInventory.ViewModels
{
    /// <summary>
    /// Shell navigation hands the value of the Content query parameter to the Content property, and
    /// that property's setter does all the parsing.
    /// </summary>
    [QueryProperty("Content", "Content")]
    public class QuickInventoryItemDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// The entry we use for reading barcode data
        /// </summary>
        private Entry _borderEntry;

        /// <summary>
        /// Copy of the quantity text taken just before a save. SaveNewItemQuantityContinue posts
        /// this copy rather than ItemQuantityToSave, because when a new barcode is scanned the
        /// shown item and its count are replaced before the post runs.
        /// </summary>
        private string ActualtemQuantityToSave;
        /// <summary>
        /// Stock id that goes with the quantity copy; every caller of SaveNewItemQuantity copies it
        /// from dataItem at the same moment.
        /// </summary>
        private int ActualLssStockIdToSave;

        public AsyncCommand<Entry> PageAppearingCommand { get; }
        public AsyncCommand PageDisappearingCommand { get; }
        public AsyncCommand MinusButtonOnClickCommand { get; }
        public AsyncCommand PlusButtonOnClickCommand { get; }
        public AsyncCommand SaveButtonOnClickCommand { get; }
        public AsyncCommand<Entry> ItemQuantityEntryOnReturnCommand { get; }
        public AsyncCommand OnGoBackCommand { get; }

        public QuickInventoryItemDetailViewModel()
        {
            // Each command wraps the method of matching name; the two generic commands receive the
            // page's Entry as their parameter.
            PageAppearingCommand = new AsyncCommand<Entry>(OnPageAppearing);
            PageDisappearingCommand = new AsyncCommand(OnPageDisappearing);
            MinusButtonOnClickCommand = new AsyncCommand(MinusButtonOnClick);
            PlusButtonOnClickCommand = new AsyncCommand(PlusButtonOnClick);
            SaveButtonOnClickCommand = new AsyncCommand(SaveButtonOnClick);
            ItemQuantityEntryOnReturnCommand = new AsyncCommand<Entry>(ItemQuantityEntryOnReturn);
            OnGoBackCommand = new AsyncCommand(OnGoBack);
        }


        /// <summary>
        /// Pressing return in the quantity entry saves and then navigates up, but only while the
        /// setting named IsGoBackFromDetailsOnKeyboardSubmitInactive is false; otherwise the key
        /// does nothing here. The entry must not be null, because its text is logged first.
        /// </summary>
        public async System.Threading.Tasks.Task ItemQuantityEntryOnReturn(Entry entry)
        {
            if (ApplicationSettings.IsGoBackFromDetailsOnKeyboardSubmitInactive is false)
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs ItemQuantityEntryOnReturn " + entry.Text);
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs ItemQuantityEntryOnReturn SaveButtonOnCLick");
                await SaveButtonOnClickSaveNewItem();
            }
        }

        /// <summary>
        /// When you click go back, we first check whether the item currently waiting to be saved/sent has more than 0 pieces.
        /// If it has more than 0 pieces then the user is immediately prompted to save the item.
        /// If the user clicks YES. we call SaveNewItemQuantity.
        /// If the user clicks No, we navigate back to previous page without saving.
        /// If the item waiting to be saved/sent has 0 pieces then we navigate back to previous page.
        /// </summary>
        /// <returns></returns>
        public async System.Threading.Tasks.Task OnGoBack()
        {
            try
            {
                // int.Parse throws on empty or non-numeric text; the catch below then resets the
                // redirect flag and the page stays open. A count of 0 or less skips the prompt and
                // goes straight back.
                if (int.Parse(this.ItemQuantityToSave) > 0)
                {
                    // This only reads the flag: while a save or a multi-product redirect holds it,
                    // the back request is dropped, not queued.
                    if (AppSession.Instance.IsPageRedirectedNow is 1)
                    {
                        Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs GoToConfirmSendPage blocked");
                        return;
                    }
                    Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs OnGoBack");

                    // Copies the values now, because SaveNewItemQuantity posts the Actual fields
                    // and not the live properties.
                    ActualtemQuantityToSave = ItemQuantityToSave;
                    ActualLssStockIdToSave = ((ServerProductResponseDataItem)this.dataItem).LssStockId;

                    bool state = false;
                    // The prompt runs on the UI thread. If the alert throws, state stays false and
                    // the No branch runs, which leaves without saving.
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        try
                        {
                            state = await Application.Current.MainPage.DisplayAlert(
                 Properties.Resources.ItemDetailPageOnGoBackAlert,
                 Properties.Resources.ItemDetailPageOnGoBackAlertQuestion,
                 Properties.Resources.Yes,
                 Properties.Resources.No);
                        }
                        catch (Exception ee)
                        {
                            Helpers.Debug.WriteString("[winlss] InventorySearchViewModel.cs OnBarcodeScanned Shell.Current.Dispatcher.BeginInvokeOnMainThread Exception "
                                                   + ee.Message + " 2");
                        }

                    });
                    if (state)
                    {
                        Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.csdel.cs OnGoBack Yes");
                        // SaveNewItemQuantity navigates up by itself after posting, so this branch
                        // needs no navigation of its own.
                        await SaveNewItemQuantity();

                    }
                    else
                    {
                        Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs OnGoBack No");
                        NavigationHelper.GoToPageWithoutThreadSafety("..", true);
                    }
                    // Resets the flag after either answer, so a later back or save is not blocked.
                    Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);
                }
                else
                {
                    NavigationHelper.GoToPageWithoutThreadSafety("..", true);
                }
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs OnGoBack exception " + e.Message);
                Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);
            }

        }

        /// <summary>
        /// Add one to the _itemQuantity property
        /// </summary>
        public Task PlusButtonOnClick()
        {
            try
            {
                // For example "4" becomes "5". Text that isn't a number throws, the error is
                // logged, and the value stays as it was.
                this.ItemQuantityToSave = (int.Parse(ItemQuantityToSave) + 1).ToString();
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs PlusButtonOnClick this.ItemQuantity " + this.ItemQuantityToSave);
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs PlusButtonOnClick exception " + e.Message);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Similar to QuickInventoryProcessNewlyScannedBarcode, but calculates the sum of all items with same stockno, expiration date, etc.
        /// and updates view related properties (Content)
        /// </summary>
        /// <param name="items">Items to be processed as a single product</param>
        /// <returns></returns>
        private Task ProcessProductsResponseAsSingleProduct(List<ServerProductResponseDataItem> items)
        {
            Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs ProcessProductsResponseAsSingleProduct got here");
            try
            {
                // Every entry shares one card and one stock number, so their quantities are added
                // into the first entry; for example 2 and 3 give 5. An empty list throws here and
                // lands in the catch. The Content setter may still replace the sum with 1,
                // depending on the display settings.
                items[0].Quantity = items.Sum(item => item.Quantity);
                string ItemDataInJsonStringFormat = JsonConvert.SerializeObject(items[0]);
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs ProcessProductsResponseAsSingleProduct " + ItemDataInJsonStringFormat);
                // Content is set on the UI thread, so the setter re-reads the JSON and refreshes
                // every shown field there. This method returns before that queued work runs.
                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        this.Content = ItemDataInJsonStringFormat;
                        // Waits 300 ms, then focuses the entry and selects all its text, so typing
                        // replaces the whole value. _borderEntry must already have been set by
                        // OnPageAppearing.
                        await Task.Delay(300);
                        _borderEntry.Focus();
                        _borderEntry.CursorPosition = 0;
                        _borderEntry.SelectionLength = _borderEntry.Text != null ? _borderEntry.Text.Length : 0;
                    }
                    catch (Exception e)
                    {
                        Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs ProcessProductsResponseAsSingleProduct BeginInvokeOnMainThread exception " + e.Message + " ");
                    }
                });
              
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs ProcessProductsResponseAsSingleProduct exception " + e.Message + " ");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Calls the webserver and gets response about newly scanned barcode item. If found and only one, calls ProcessProductsResponseAsSingleProduct and returns true.
        /// If several are found, navigates back with the response and returns true, otherwise returns false
        /// </summary>
        /// <param name="gtin"></param>
        /// <returns>true / false</returns>
        private async Task<bool> QuickInventoryProcessNewlyScannedBarcodeContinue(string gtin)
        {
            OptionalParam<bool> httpStatus = new OptionalParam<bool>();
            HttpHelper httpHelper = new HttpHelper();
            string msg = "";
            // Looks up the GTIN at the gtin endpoint with the session token; the helper fills
            // httpStatus, which is read on the next step.
            msg = await httpHelper.GetDataWithApiKey(AppSession.Instance.Token, gtin, "gtin", httpStatus, escapeCharacters: true);

            // An empty JSON array is treated like a failed request: both lead to the unknown-code
            // alert in the last branch.
            if (httpStatus.IsSuccess is true && msg != "[]")
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs ProcessNewlyScannedBarcode 1 3");
                List<ServerProductResponseDataItem> deserializedProduct = JsonConvert.DeserializeObject<List<ServerProductResponseDataItem>>(msg);
                // Null expirations become empty strings, so every item carries an Expiration that
                // isn't null.
                deserializedProduct = deserializedProduct.Select(item =>
                {
                    if (item.Expiration == null)
                    {
                        item.Expiration = "";
                    }

                    return item;
                }).ToList();

                // With this setting on, items whose quantity is zero or less are dropped. If that
                // empties the list, the zero-count alert is shown instead of the unknown-code one.
                if (ApplicationSettings.IsHideZeroQuantitytItemsActive)
                {
                    deserializedProduct = deserializedProduct.Where(x => x.Quantity > 0).ToList();
                }


                if (deserializedProduct.Count > 0)
                {
                    // Maps each LssCardId to its distinct stock numbers. For example, two lots on
                    // card 7, both in stock 1, give {7: [1]}, which counts as a single product.
                    Dictionary<int, List<int>> productGroupByCardId = (from item in deserializedProduct
                                                                       group item by item.LssCardId into cardGroup
                                                                       select cardGroup).ToDictionary(cardGroup => cardGroup.Key, cardGroup => (from item in cardGroup
                                                                                                                                                                                                                    select item.StockNo).Distinct().ToList());

                    // Only the case of exactly one card with exactly one stock number is loaded on
                    // this page. Any other shape, such as one card in two stocks, is sent back to
                    // the previous page.
                    if (productGroupByCardId.Count == 1 && productGroupByCardId.Values.First().Count() == 1)
                    {
                        await ProcessProductsResponseAsSingleProduct(deserializedProduct);
                        // The cache now holds only this GTIN. OnBarcodeScanned checks against it
                        // to choose between raising the count and saving.
                        QuickInventoryItemDetailCache.GTINs.Clear();
                        QuickInventoryItemDetailCache.GTINs.Add(gtin);
                        return true;
                    }

                    // Several matching products are handed back to the previous page as the escaped
                    // JSON in the Content query parameter, and the flag is held at 1 only around
                    // that navigation call.
                    Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 1);
                    // The raw server response is sent, not the filtered list, so items hidden by
                    // the zero-quantity setting are still in it.
                    NavigationHelper.GoToPageWithoutThreadSafety("..?Content=" + Uri.EscapeDataString(msg), true);
                        
                    Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);
                    return true;
                }
                else
                {
                    Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs ProcessNewlyScannedBarcode productCode not found " + msg);

                    Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                    {
                        // While IsAlertShowing is true, OnBarcodeScanned ignores scans. The method
                        // returns false without waiting for the alert to close.
                        AppSession.IsAlertShowing = true;
                        await Application.Current.MainPage.DisplayAlert(Properties.Resources.Alert,
                            Properties.Resources.Item0CountAlert, "ok");
                        AppSession.IsAlertShowing = false;
                    });
                    return false;
                }
            }
            else
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs ProcessNewlyScannedBarcode productCode not found " + msg);

                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                {
                    AppSession.IsAlertShowing = true;
                    await Application.Current.MainPage.DisplayAlert(Properties.Resources.Alert,
                        Properties.Resources.UnknownCode, "ok");
                    AppSession.IsAlertShowing = false;
                });
                return false;

            }

        }

        /// <summary>
        /// Is a preprocessor for QuickInventoryProcessNewlyScannedBarcodeContinue. Calls QuickInventoryProcessNewlyScannedBarcodeContinue that actually handles the processing.
        /// </summary>
        /// <param name="barcode"></param>
        /// <returns></returns>
        private async Task<bool> QuickInventoryProcessNewlyScannedBarcode(Barcode barcode)
        {
            try
            {
                string gtin = "";
                // From a DataMatrix code only the parsed product code is used as the GTIN; EAN13
                // text is used as it is.
                if (barcode.BarcodeType == "DATAMATRIX")
                {
                    DataMatrixCode dataMatrixCode = DataMatrixCode.ParseDataMatrix(barcode.Text);
                    gtin = dataMatrixCode.ProductCode;

                }
                else if (barcode.BarcodeType == "EAN13")
                {
                    gtin = barcode.Text;
                }
                else
                {
                    // Any other symbology shows the unknown-code alert and returns false, so the
                    // caller posts nothing.
                    Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs ProcessNewlyScannedBarcode unknown barcode.BarcodeType " + barcode.BarcodeType);
                    Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                    {
                        AppSession.IsAlertShowing = true;
                        await Application.Current.MainPage.DisplayAlert(Properties.Resources.Alert,
                            Properties.Resources.UnknownCode, "ok");
                        AppSession.IsAlertShowing = false;
                    });
                    return false;
                }

                return await QuickInventoryProcessNewlyScannedBarcodeContinue(gtin);
            }
            catch (Exception e)
            {
                // Any exception from parsing or from the lookup is logged and reported as false,
                // so SaveNewItemQuantity skips the save.
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs ProcessNewlyScannedBarcode " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Posts the values in ActualtemQuantityToSave and ActualLssStockIdToSave to the dosage
        /// endpoint as a one-element DosageItemPost array. When updateDosageItemCount is true and
        /// the reply message is exactly "Successfully saved", it then refreshes the dosage count.
        /// All exceptions are caught and logged here, so callers carry on whatever the outcome.
        /// </summary>
        private async Task SaveNewItemQuantityContinue(bool updateDosageItemCount = true)
        {
            try
            {

                HttpHelper httpHelper = new HttpHelper();
                // Commas become dots before parsing with the invariant culture, so "3,5" and "3.5"
                // both give 3.5. A quantity that can't be parsed throws into the catch, and
                // nothing is posted.
                DosageItemPost[] data = new DosageItemPost[]
                {
                                    new DosageItemPost
                                    {
                                        LssStockId = ActualLssStockIdToSave,
                                        InStock = float.Parse(ActualtemQuantityToSave.Replace(",","."), CultureInfo.InvariantCulture)
                                    }
                };

                string jsonData = JsonConvert.SerializeObject(data);
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantityContinue jsonData jsonData " + jsonData);

                OptionalParam<bool> httpStatus = new OptionalParam<bool>();
                string responseString = await httpHelper.PostDataApiWithKey(AppSession.Instance.Token, jsonData, "dosage", httpStatus);
                if (updateDosageItemCount)
                {
                    // A reply that can't be read as a ServerDosagePostResponse throws into the
                    // catch, and the count is not refreshed.
                    ServerDosagePostResponse jsonResponse = JsonConvert.DeserializeObject<ServerDosagePostResponse>(responseString);
                    Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantityContinue PutDataWithApiKey response " + responseString);

                    if (jsonResponse.Message == "Successfully saved")
                    {
                        Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantityContinue jsonResponse.Message == Successfully saved continuing with UpdateDosageItemCountInUpRightCorner");
                        await UpdateDosageItemCountInUpRightCorner();
                    }
                    else
                    {
                        Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantityContinue jsonResponse.Message not saved " + jsonResponse.Message);
                    }
                }


            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantity Exception " + e.Message);
            }
        }

        /// <summary>
        /// First sends the update to the webserver and checks if everything is fine and only then UpdateDosageItemCountInUpRightCorner in the top right corner.
        /// Without a newly scanned barcode it navigates back to the previous page.
        /// </summary>
        private async Task SaveNewItemQuantity(Barcode newScannedBarcode = null)
        {
            try
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantity");

                // Takes the redirect flag atomically. If another save or redirect already holds
                // it, the method returns at once and skips the reset at the end, so the holder
                // keeps the flag.
                if (Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 1) is 1)
                {
                    Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantity GoToConfirmSendPage blocked");
                    return;
                }

                // The spinner is shown on the UI thread, and this is awaited before any network
                // work starts.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    this.BoxViewSpinningIconVisibility = true;
                });


                // With a new barcode, the new product is looked up and shown first. The previous
                // item is saved only if that lookup returns true; otherwise nothing is posted, and
                // the old item stays with its count.
                if (newScannedBarcode != null)
                {
                    Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantity call this.QuickInventoryProcessNewlyScannedBarcode");
                    if (await QuickInventoryProcessNewlyScannedBarcode(newScannedBarcode))
                    {
                        Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantity item found running SaveNewItemQuantityContinue");
                        await SaveNewItemQuantityContinue();
                    }
                    else
                    {
                        Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantity item not found");
                    }

                }
                else
                {
                    // Without a barcode, the save runs and the navigation up follows whether or
                    // not the post succeeded, because the continue method handles its own errors.
                    await SaveNewItemQuantityContinue();
                    NavigationHelper.GoToPageWithoutThreadSafety("..", true);
                }
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantity Exception " + e.Message);
            }
            // Every path that took the flag hides the spinner and releases the flag, even after an
            // exception.
            Shell.Current.Dispatcher.BeginInvokeOnMainThread(() =>
            {
                this.BoxViewSpinningIconVisibility = false;
            });
            Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);

        }
        /// <summary>
        /// Shared by the save button and the entry's return key. It copies the current quantity and
        /// dataItem's stock id, then saves and navigates up. dataItem must hold a parsed product;
        /// otherwise the cast throws before anything is saved.
        /// </summary>
        public async Task SaveButtonOnClickSaveNewItem()
        {
            ActualtemQuantityToSave = ItemQuantityToSave;
            ActualLssStockIdToSave = ((ServerProductResponseDataItem)this.dataItem).LssStockId;
            await SaveNewItemQuantity();
        }
        public async Task SaveButtonOnClick()
        {

            Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveButtonOnCLick");
            await SaveButtonOnClickSaveNewItem();
        }

        /// <summary>
        /// Subtract one from the _itemQuantity property
        /// </summary>
        public Task MinusButtonOnClick()
        {
            try
            {

                // No lower limit applies here, so "0" becomes "-1". OnGoBack then treats the item
                // as empty and leaves without asking.
                this.ItemQuantityToSave = (int.Parse(ItemQuantityToSave) - 1).ToString();
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs PlusButtonOnClick this.ItemQuantity " + this.ItemQuantityToSave);

            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs MinusButtonOnClick exception " + e.Message);
            }
            return Task.CompletedTask;
        }

        /// <summary> 
        /// Json item to be decoded
        /// </summary>
        private string _content;

        /// <summary>
        /// Count of items confirmed to dosage - count of all items
        /// </summary>
        private string _itemsProcessedCount;

        /// <summary>
        /// Is the dosage indication on right bottom corner of the screen active
        /// </summary>
        private bool _isItemProcessedCountVisible;

        /// <summary>
        /// Display a big spinning hour glass while we are confirming an item to dosage
        /// </summary>
        private bool _boxViewSpinningIconVisibility;
        /// <summary>
        /// Setting Content loads a product. The value is unescaped, parsed as one
        /// ServerProductResponseDataItem into dataItem, and spread into the display properties.
        /// </summary>
        public string Content
        {
            get => this._content;
            set
            {
                // A null value becomes an empty string before percent-decoding.
                this._content = Uri.UnescapeDataString(value ?? string.Empty);
                OnPropertyChanged(nameof(Content));
                try
                {

                    // Invalid JSON throws into the catch before dataItem changes. A null result
                    // sets dataItem to null and clears the name and supplement, then throws at the
                    // code line into the same catch.
                    this.dataItem = JsonConvert.DeserializeObject<ServerProductResponseDataItem>(this._content);
                    var item = dataItem as ServerProductResponseDataItem;
                    this.ItemName = item?.Name;
                    this.ItemNameSuplement = item?.Suplement;
                    this.ItemCode = item.Rzl + item.Code;
                    this.ItemProducer = item.Producer;
                    // F2 gives two decimals in the current culture, and any comma becomes a dot.
                    // The setter adds the euro sign, so 12.5 shows as 12.50€.
                    this.ItemPurchasePrice = item.PurchasePrice.ToString("F2").Replace(",", ".");
                    this.ItemSalePrice = item.SalePrice.ToString("F2").Replace(",", ".");

                    if (item.Expiration != null)
                    {
                        DateTime expirationDate;
                        // TryParse uses the current culture, and a parsed value is shown as
                        // two-digit month and year. In a custom format, "/" stands for the
                        // culture's date separator, so any dots it produces are turned back into
                        // slashes. A value that doesn't parse is shown as received, with dots
                        // replaced by slashes.
                        if (DateTime.TryParse(item.Expiration, out expirationDate))
                        {
                            Helpers.Debug.WriteString(string.Format("[winlss] ItemDetailViewModel.cs parsed date: {0}", expirationDate));
                            this.ItemExpirationDate = expirationDate.ToString("MM/yy").Replace(".", "/");
                        }
                        else
                        {
                            Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs Expiration: date could not be parsed");

                            this.ItemExpirationDate = item.Expiration.Replace(".", "/");
                        }
                    }
                    else
                    {
                        this.ItemExpirationDate = "";
                    }

                    this.ItemLot = item.Lot;
                    this.ItemVAT = item.InputVAT.ToString();
                    // Unless all item counts are displayed, the product's quantity is set to 1
                    // before it reaches the counter.
                    if (ApplicationSettings.IsDisplayAllItemsCountsActive is false)
                    {
                        item.Quantity = 1;
                    }
                    // With the hide-count setting on, the counter starts at "1" whatever the
                    // stock. Otherwise it starts at the product quantity, which the step above has
                    // already set to 1 when that setting is off.
                    this.ItemQuantityToSave = ApplicationSettings.IsHideCountOfAllItemsActive ? "1" : item.Quantity.ToString();
                    if (ApplicationSettings.IsHideCountOfAllItemsActive)
                    {
                        this.StockNo = "Sklad č. " + item.StockNo.ToString();
                    }
                    else
                    {
                        // AdditionalQuantityInfo appears in front of the stock number only when
                        // counts are not hidden.
                        this.StockNo = string.Format("{0} ks / Sklad č. ", item.AdditionalQuantityInfo) + item.StockNo.ToString();

                    }
                    Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs this._content is ServerProductResponseDataItem");
                }
                catch (Exception e)
                {
                    // Frame 0 is where the exception was raised, and its source position is
                    // logged; without debug symbols that position comes out as 0.
                    int errorLine = new System.Diagnostics.StackTrace(e, true).GetFrame(0).GetFileLineNumber();
                    Helpers.Debug.WriteString(string.Format("[winlss] ItemDetailViewModel.cs Exception {0} {1}", e.Message, errorLine));
                }
                try
                {
                    // The counter is made visible after every load, even when parsing failed.
                    this.IsItemProcessedCountVisible = true;
                }
                catch (Exception e)
                {
                    Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs Exception " + e.Message);
                }

                // The stored text is cleared after parsing, so reading Content afterwards gives an
                // empty string; the product lives on in dataItem and the display properties.
                this._content = "";
            }
        }

        public string DosageItemId { get; set; }

        /// <summary>
        /// Stores the entry and subscribes to scanner events. After 400 ms it focuses the entry
        /// with all its text selected, and after another 200 ms it fetches the dosage count. Each
        /// appearance adds one subscription, and OnPageDisappearing removes it. Two appearances
        /// without a disappearance between them would run OnBarcodeScanned twice for each scan.
        /// </summary>
        public async Task OnPageAppearing(Entry borderEntry)
        {
            this.BoxViewSpinningIconVisibility = false;
            this._borderEntry = borderEntry;
            Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs OnPageAppearing");
            MiveRex.WinLssInventory.NativeControls.Scanner.Instance.BarcodeScanned += OnBarcodeScanned;
            await Task.Delay(400);
            _borderEntry.Focus();
            _borderEntry.CursorPosition = 0;

            _borderEntry.SelectionLength = _borderEntry.Text != null ? _borderEntry.Text.Length : 0;

            Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs OnPageAppearing calling UpdateDosageItemCountInUpRightCorner");
            await Task.Delay(200);
            await UpdateDosageItemCountInUpRightCorner();

            // Copies the cached count into the label on the UI thread. If the fetch above failed,
            // this cached value is the one shown.
            Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
            {
                this.ItemsProcessedCount = WinLSS.Helpers.AppSession.Instance.CachedCountOfItemsInDosage.ToString();
            });
        }
        public Task OnPageDisappearing()
        {
            try
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs OnPageDisappearing");
                MiveRex.WinLssInventory.NativeControls.Scanner.Instance.BarcodeScanned -= OnBarcodeScanned;
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs OnPageDisappearing " + e.Message);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Calls the server for webserver and updates the corresponsing UI element to the total number of pieces of items in the Dosage Document
        /// </summary>
        public async Task UpdateDosageItemCountInUpRightCorner()
        {
            try
            {
                Helpers.HttpHelper httpHelper = new Helpers.HttpHelper();

                string responseString = await httpHelper.GetDataWithApiKey(AppSession.Instance.Token, "", "dosage/itemscount", null, true);

                ServerItemsCountResponse response = JsonConvert.DeserializeObject<ServerItemsCountResponse>(responseString);

                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs UpdateDosageItemCountInUpRightCorner dosage/itemscount responseString -> " + responseString);

                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                {
                    // The label update is queued to the UI thread, while the cache is written at
                    // once, so for a moment the cached count can be newer than the label.
                    this.ItemsProcessedCount = response.ItemsCount.ToString();
                });

                WinLSS.Helpers.AppSession.Instance.CachedCountOfItemsInDosage = response.ItemsCount;
            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs UpdateDosageItemCountInUpRightCorner exception " + e.Message);
            }

        }

        /// <summary>
        /// When user scans a barcode:
        /// If the barcode is the same as the one currently shown, we add 1 to its quantity
        /// If the barcode is a new one it saves the item currenctly being shown to the server and loads the new item.
        /// This function guarantees that an item with the previous content is not displayed anymore.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected async void OnBarcodeScanned(object sender, EventArgs e)
        {
            try
            {

                // The first scan sets IsProcessingBarcode to 1. Scans that arrive while it is 1
                // are dropped, not queued.
                if (Interlocked.Exchange(ref AppSession.Instance.IsProcessingBarcode, value: 1) is 1)
                {
                    Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs OnGoBack return");
                    return;
                }

                if (AppSession.IsAlertShowing is false)
                {
                    Barcode barcode = null;
                    barcode = MiveRex.WinLssInventory.NativeControls.Scanner.Instance?.Barcode;
                    if (barcode != null)
                    {
                        // Only DATAMATRIX and EAN13 are acted on; other types are logged and
                        // ignored.
                        if (barcode.BarcodeType != "DATAMATRIX" && barcode.BarcodeType != "EAN13")
                        {
                            Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs OnBarcodeScanned BarcodeType not allowed " + barcode.BarcodeType);
                        }
                        else
                        {
                            bool isThisNewlyScannedBarcodeDifferentItem = false;
                            Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs OnBarcodeScanned " + barcode.Text);
                            DataMatrixCode dataMatrixCode = null;
                            if (barcode.BarcodeType == "DATAMATRIX")
                            {
                                dataMatrixCode = DataMatrixCode.ParseDataMatrix(barcode.Text);
                            }

                            // A scan counts as the same item when the GTIN cache already holds its
                            // code: the EAN13 text itself, or the product code parsed from a
                            // DataMatrix. An empty cache makes every scan a different item.
                            if (barcode.BarcodeType == "EAN13")
                            {
                                if (!QuickInventoryItemDetailCache.GTINs.Contains(barcode.Text))
                                {
                                    isThisNewlyScannedBarcodeDifferentItem = true;
                                }
                            }
                            else
                            {
                                if (barcode.BarcodeType == "DATAMATRIX")
                                {
                                    if (!QuickInventoryItemDetailCache.GTINs.Contains(dataMatrixCode.ProductCode))
                                    {
                                        isThisNewlyScannedBarcodeDifferentItem = true;
                                    }
                                }
                            }
                            Helpers.Debug.WriteString(string.Format("[winlss] ItemDetailViewModel.cs OnBarcodeScanned isThisNewlyScannedBarcodeDifferentItem {0}",
                                                        isThisNewlyScannedBarcodeDifferentItem));
                            if (isThisNewlyScannedBarcodeDifferentItem == false)
                            {
                                // For the same item, the counter goes up by one, for example "2"
                                // to "3", and nothing is sent to the server.
                                this.ItemQuantityToSave = (int.Parse(this.ItemQuantityToSave) + 1).ToString();
                            }
                            else
                            {

                                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs OnBarcodeScanned running SaveNewItemQuantity");
                                // For a different item, this copies the shown item's count and
                                // stock id before SaveNewItemQuantity loads the new product over
                                // it.
                                ActualtemQuantityToSave = ItemQuantityToSave;
                                ActualLssStockIdToSave = ((ServerProductResponseDataItem)this.dataItem).LssStockId;
                                await SaveNewItemQuantity(barcode);
                            }
                        }
                    }

                }
            }
            catch (Exception ee)
            {
                Helpers.Debug.WriteString("[winlss] ItemDetailViewModel.cs OnBarcodeScanned Exception: " + ee.Message);
                Interlocked.Exchange(ref AppSession.Instance.IsProcessingBarcode, 0);
            }
            // Every path reaches this except the early return for a flag already held, so the scan
            // that set the flag is the one that clears it.
            Interlocked.Exchange(ref AppSession.Instance.IsProcessingBarcode, 0);
        }
        public string ItemsProcessedCount { get => _itemsProcessedCount; set => SetProperty(ref _itemsProcessedCount, value); }
        public bool IsItemProcessedCountVisible { get => _isItemProcessedCountVisible; set => SetProperty(ref _isItemProcessedCountVisible, value); }
        public bool BoxViewSpinningIconVisibility { get => _boxViewSpinningIconVisibility; set => SetProperty(ref _boxViewSpinningIconVisibility, value); }
        private string _itemCode;
        private string _itemQuantity;
        private string _stockNo;
        private string _itemName;
        private string _itemNameSuplement;
        private string _itemPurchasePrice;
        private string _itemSalePrice;
        private string _itemVAT;
        private string _itemExpirationDate;
        private string _itemLot;
        private string _itemProducer;
        /// <summary>
        /// Holds the last parsed product as an object; the save paths cast it to
        /// ServerProductResponseDataItem to read LssStockId.
        /// </summary>
        private object dataItem;
        public string ItemCode { get => _itemCode; set => SetProperty(ref _itemCode, value); }
        public string ItemQuantityToSave
        {
            get => _itemQuantity;

            // The assignment and its change notice are queued on the UI thread, so reading the
            // value right after setting it can still return the old value.
            set => Shell.Current.Dispatcher.BeginInvokeOnMainThread(() =>
            {
                SetProperty(ref _itemQuantity, value);
            });
        }
        public string StockNo { get => _stockNo; set => SetProperty(ref _stockNo, value); }
        public string ItemName { get => _itemName; set => SetProperty(ref _itemName, value); }
        public string ItemNameSuplement { get => _itemNameSuplement; set => SetProperty(ref _itemNameSuplement, value); }
        /// <summary>
        /// These three setters each add a unit to the value, so the stored text already ends in €
        /// or %.
        /// </summary>
        public string ItemPurchasePrice { get => _itemPurchasePrice; set => SetProperty(ref _itemPurchasePrice, value + "€"); }
        public string ItemSalePrice { get => _itemSalePrice; set => SetProperty(ref _itemSalePrice, value + "€"); }
        public string ItemVAT { get => _itemVAT; set => SetProperty(ref _itemVAT, value + "%"); }
        public string ItemExpirationDate { get => _itemExpirationDate; set => SetProperty(ref _itemExpirationDate, value); }
        public string ItemLot { get => _itemLot; set => SetProperty(ref _itemLot, value); }
        public string Barcode { get; set; }
        public string ItemProducer { get => _itemProducer; set => SetProperty(ref _itemProducer, value); }
    }
}
