/*
 * Backs a detail page that shows one stock item and lets the user adjust and post its counted
 * quantity. Shell navigation delivers the item as URL-escaped JSON through the Content query
 * property, whose setter fills every display property and the quantity. The plus, minus, save,
 * return-key and back commands then edit that quantity or post it to the dosage endpoint. While
 * the page is shown, OnPageAppearing subscribes to the scanner. Each scan either adds one to the
 * count for the same item, or saves the current count and loads the newly scanned product. Two
 * shared AppSession flags, IsProcessingBarcode and IsPageRedirectedNow, are swapped with
 * Interlocked so scans and saves that arrive mid-operation are dropped, and
 * StandardInventoryItemDetailCache records which code type, GTINs and serial number the shown item
 * came from.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.JsonTemplates;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.NativeControls;
using MiveRex.WinLssInventory.Properties;
using WinLSS.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Debug = MiveRex.WinLssInventory.Helpers.Debug;

namespace MiveRex.WinLssInventory.ViewModels
{
    /// <summary>
    /// Shell assigns the Content property from the query parameter of the same name when navigating
    /// here, which triggers the whole load done in its setter.
    /// </summary>
    [QueryProperty("Content", "Content")]
    public class StandardInventoryItemDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// The quantity Entry handed over by the page in OnPageAppearing. It stays null until then,
        /// and later steps focus it and select all its text so typed digits replace the count.
        /// </summary>
        private Entry _borderEntry;
        private string _content;
        /// <summary>
        /// Snapshot of ItemQuantityToSave taken just before a save. SaveNewItemQuantityContinue
        /// posts this copy, not the live property, because a scan can load a new product (and a new
        /// quantity) before the post runs.
        /// </summary>
        private string ActualtemQuantityToSave;
        /// <summary>
        /// Stock id paired with the quantity snapshot above; it belongs to the item that was on
        /// screen when the snapshot was taken.
        /// </summary>
        private int ActualLssStockIdToSave;
        /// <summary>
        /// Last item deserialized by the Content setter, cast back to read LssStockId when a save
        /// starts; null until Content has been set once.
        /// </summary>
        private object dataItem;
        private string _itemsProcessedCount;
        private bool _isItemProcessedCountVisible;
        private bool _boxViewSpinningIconVisibility;

        public AsyncCommand<Entry> PageAppearingCommand { get; }
        public AsyncCommand PageDisappearingCommand { get; }
        public AsyncCommand MinusButtonOnClickCommand { get; }
        public AsyncCommand PlusButtonOnClickCommand { get; }
        public AsyncCommand SaveButtonOnClickCommand { get; }
        public AsyncCommand<Entry> ItemQuantityEntryOnReturnCommand { get; }
        public AsyncCommand OnGoBackCommand { get; }

        public StandardInventoryItemDetailViewModel()
        {
            // Each command just wraps the method of the same purpose; the two Entry-typed commands
            // receive the quantity Entry as their command parameter.
            PageAppearingCommand = new AsyncCommand<Entry>(OnPageAppearing);
            PageDisappearingCommand = new AsyncCommand( OnPageDisappearing);
            MinusButtonOnClickCommand = new AsyncCommand(MinusButtonOnClick);
            PlusButtonOnClickCommand = new AsyncCommand(PlusButtonOnClick);
            SaveButtonOnClickCommand = new AsyncCommand(SaveButtonOnClick);
            ItemQuantityEntryOnReturnCommand = new AsyncCommand<Entry>(ItemQuantityEntryOnReturn);
            OnGoBackCommand = new AsyncCommand(OnGoBack);
            
        }
        
        /// <summary>
        /// Keyboard submit on the quantity entry runs the same save as the Save button unless the
        /// setting turns this off; the entry itself is only used for logging.
        /// </summary>
        public async Task ItemQuantityEntryOnReturn(Entry entry)
        {
            if (!ApplicationSettings.IsGoBackFromDetailsOnKeyboardSubmitInactive)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs ItemQuantityEntryOnReturn {entry.Text}");
                Debug.WriteString("[winlss] ItemDetailViewModel.cs ItemQuantityEntryOnReturn SaveButtonOnCLick");
                await SaveButtonOnClickSaveNewItem();
            }
        }

        public async Task OnGoBack()
        {
            try
            {
                // Only a positive integer count asks whether to save. A zero, negative or
                // non-numeric count leaves without posting; a non-numeric count goes through the
                // catch, which releases the redirect flag and leaves.
                if (int.Parse(ItemQuantityToSave) > 0)
                {

                    // Back is ignored while a save or a redirect holds the shared flag; this only
                    // reads the flag and does not claim it.
                    if (WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow == 1)
                    {
                        Debug.WriteString("[winlss] ItemDetailViewModel.cs GoToConfirmSendPage blocked");
                        return;
                    }

                    Debug.WriteString("[winlss] ItemDetailViewModel.cs OnGoBack");
                    // Snapshot taken before the prompt, so the posted values are the ones on
                    // screen when back was pressed.
                    ActualtemQuantityToSave = ItemQuantityToSave;

                    ActualLssStockIdToSave = ((ServerProductResponseDataItem)dataItem).LssStockId;
                    var state = false;

                    // The prompt runs on the main thread; if DisplayAlert throws, state stays
                    // false and the page is left without saving.
                    await Device.InvokeOnMainThreadAsync(async () => {
                        try
                        {
                            state = await Application.Current.MainPage.DisplayAlert(Resources.ItemDetailPageOnGoBackAlert, Resources.ItemDetailPageOnGoBackAlertQuestion, Resources.Yes, Resources.No);
                        }
                        catch (Exception ee)
                        {
                            Debug.WriteString($"[winlss] InventorySearchViewModel.cs OnBarcodeScanned Shell.Current.Dispatcher.BeginInvokeOnMainThread Exception {ee.Message} 2");
                        }
                    });   

                    // Yes goes through SaveNewItemQuantity, which navigates back only when the
                    // post succeeds; a failed save leaves the user on this page with the error
                    // alert. No leaves without posting.
                    if (state == true)
                    {
                        Debug.WriteString($"[winlss] ItemDetailViewModel.csdel.cs OnGoBack Yes");

                        await SaveNewItemQuantity();
                    }
                    else
                    {
                        Debug.WriteString($"[winlss] ItemDetailViewModel.cs OnGoBack No");
                        NavigationHelper.GoToPageWithoutThreadSafety("..", true);
                    }

                    // Clears the redirect flag after either answer, so the next back, save or scan
                    // is not blocked.
                    Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 0);
                }
                else
                {
                    NavigationHelper.GoToPageWithoutThreadSafety("..", true);
                }
            }
            catch (Exception e)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs OnGoBack exception {e.Message}");
                Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 0);
                NavigationHelper.GoToPageWithoutThreadSafety("..", true);
            }
        }

        /// <summary>
        /// Parses the text as an integer and adds one, e.g. "4" becomes "5". Text that is not an
        /// integer (empty, "2.5") throws, is logged, and the count stays as it was.
        /// </summary>
        public Task PlusButtonOnClick()
        {
            try
            {
                this.ItemQuantityToSave = (int.Parse(this.ItemQuantityToSave) + 1).ToString();
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs PlusButtonOnClick this.ItemQuantity {ItemQuantityToSave}");
            }
            catch (Exception e)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs PlusButtonOnClick exception {e.Message}");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads a single lookup result into this page by turning it into JSON and assigning
        /// Content, so the setter refills the fields just as navigation would. Callers only pass
        /// lists of exactly one item, so the sum written into the first entry equals its own
        /// quantity. The method returns at once; the assignment happens later on the main thread.
        /// </summary>
        private Task ProcessProductsResponseAsSingleProduct(List<ServerProductResponseDataItem> items)
        {
            Debug.WriteString($"[winlss] ItemDetailViewModel.cs ProcessProductsResponseAsSingleProduct got here");

            

            try
            {
                items[0].Quantity = items.Sum(item => item.Quantity);
                string ItemDataInJsonStringFormat = JsonConvert.SerializeObject(items[0]);
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs ProcessProductsResponseAsSingleProduct {ItemDataInJsonStringFormat}");


                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () => {
                    try
                    {
                        Content = ItemDataInJsonStringFormat;
                        // Waits 300 ms after the reload, then focuses the quantity entry and
                        // selects its whole text so the next typed count replaces it.
                        await Task.Delay(300);
                        _borderEntry.Focus();
                        _borderEntry.CursorPosition = 0;
                        _borderEntry.SelectionLength = _borderEntry.Text?.Length ?? 0;
                    }
                    catch (Exception e)
                    {
                        Debug.WriteString($"[winlss] ItemDetailViewModel.cs ProcessProductsResponseAsSingleProduct BeginInvokeOnMainThread exception {e.Message} ");
                    }
                });
            }
            catch (Exception e)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs ProcessProductsResponseAsSingleProduct exception {e.Message} ");
            }

            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Returns how many stock entries the server lists for a GTIN, after the same zero-quantity
        /// filter the lookups apply. It returns 0 on an HTTP failure or a literal "[]" reply. A
        /// deserialization error is not caught here and reaches the caller's catch.
        /// </summary>
        private async Task<int> CheckItemCountByGtin(string gtin)
        {
            var httpStatus = new OptionalParam<bool>();
            var client = new HttpHelper();
            string responseString = "";
            var Count = 0;
            
            responseString = await client.GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, gtin, "gtin", httpStatus, true);

            if (httpStatus.IsSuccess && responseString != "[]")
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs ProcessNewlyScannedBarcode 1 3");
                var items = JsonConvert.DeserializeObject<List<ServerProductResponseDataItem>>(responseString);

                // Null expirations become "" here; this does not change the count that is
                // returned.
                items = items
                    .Select(item =>
                    {
                        if (item.Expiration == null)
                        {
                            item.Expiration = "";
                        }

                        return item;
                    })
                    .ToList();

                if (ApplicationSettings.IsHideZeroQuantitytItemsActive)
                {
                    items = items.Where(x => x.Quantity > 0).ToList();
                }

                Count = items.Count;
            }

            return Count;
        }

        /// <summary>
        /// Looks up a scanned DataMatrix by product code, lot and expiration. The lot is escaped so
        /// characters such as "/" cannot split the path. One match loads it here; several matches
        /// send the list up one level. A "[]" reply shows the lot/expiration alert and retries by
        /// product code alone. True means a product was found, which is what lets
        /// SaveNewItemQuantity post the previous count.
        /// </summary>
        private async Task<bool> StandardInventoryProcessNewlyScannedBarcodeContinueDatamatrix(DataMatrixCode dataMatrix)
        {
            var httpStatus = new OptionalParam<bool>();
            var client = new HttpHelper();
            string responseString = "";
            bool ret = false;

            responseString = await client.GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, dataMatrix.ProductCode + "/" + Uri.EscapeDataString(dataMatrix.Lot) + "/" + dataMatrix.Expiration, "gtin", httpStatus, false);

            if (httpStatus.IsSuccess && responseString != "[]")
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs StandardInventoryProcessNewlyScannedBarcodeContinueDatamatrix 1 3");
                var items = JsonConvert.DeserializeObject<List<ServerProductResponseDataItem>>(responseString);

                items = items
                    .Select(item =>
                    {
                        if (item.Expiration == null)
                        {
                            item.Expiration = "";
                        }

                        return item;
                    })
                    .ToList();

                // With the hide-zero setting on, entries with quantity 0 or less are dropped
                // before counting. A reply whose items are all zero therefore falls into the
                // unknown-code branch below.
                if (ApplicationSettings.IsHideZeroQuantitytItemsActive)
                {
                    items = items.Where(x => x.Quantity > 0).ToList();
                }

                if (items.Count == 1)
                {
                    await ProcessProductsResponseAsSingleProduct(items);

                    // Records where the shown item came from; OnBarcodeScanned compares later
                    // scans against this type, GTIN and serial to decide between adding one and
                    // switching items.
                    StandardInventoryItemDetailCache.Type = "DATAMATRIX";
                    StandardInventoryItemDetailCache.SerialNumber = dataMatrix.SerialNumber;
                    StandardInventoryItemDetailCache.GTINs.Clear();
                    StandardInventoryItemDetailCache.GTINs.Add(dataMatrix.ProductCode);


                    ret = true;
                }
                else if (items.Count > 1)
                {
                    // Several matches: navigates one level up, passing the full response
                    // URL-escaped as the Content query value, with the redirect flag raised around
                    // the call.
                    Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 1);
                    NavigationHelper.GoToPageWithoutThreadSafety("..?Content=" + Uri.EscapeDataString(responseString), true);
                    Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 0);
                    ret = true;
                }
                else
                {
                    Debug.WriteString($"[winlss] ItemDetailViewModel.cs StandardInventoryProcessNewlyScannedBarcodeContinueDatamatrix productCode not found {dataMatrix.ProductCode}");
                    Alerts.DisplayUnknownCodeAlert();
                    ret = false;
                }
            }
            else if (httpStatus.IsSuccess && responseString == "[]")
            {
                // A DataMatrix whose lot and expiration are unknown can still resolve by product
                // code; that path records the item as EAN13 with an empty serial.
                Alerts.DisplayLotAndExpirationNotFoundAlert();
                ret = await StandardInventoryProcessNewlyScannedBarcodeContinueEAN13(dataMatrix.ProductCode);
            }
            else
            {
                Alerts.DisplayHttpErrorAlert();
            }

            return ret;
        }

        /// <summary>
        /// Same lookup and outcomes as the DataMatrix variant, but by GTIN alone. It records type
        /// EAN13, an empty serial and the scanned GTIN. Both an empty filtered list and a "[]"
        /// reply show the unknown-code alert.
        /// </summary>
        private async Task<bool> StandardInventoryProcessNewlyScannedBarcodeContinueEAN13(string productCode)
        {
            var httpStatus = new OptionalParam<bool>();
            var client = new HttpHelper();
            string responseString = "";
            bool ret = false;

            responseString = await client.GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, productCode, "gtin", httpStatus, true);

            if (httpStatus.IsSuccess && responseString != "[]")
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs StandardInventoryProcessNewlyScannedBarcodeContinueEAN13 works");
                var items = JsonConvert.DeserializeObject<List<ServerProductResponseDataItem>>(responseString);

                items = items
                    .Select(item =>
                    {
                        if (item.Expiration == null)
                        {
                            item.Expiration = "";
                        }

                        return item;
                    })
                    .ToList();

                if (ApplicationSettings.IsHideZeroQuantitytItemsActive)
                {
                    items = items.Where(x => x.Quantity > 0).ToList();
                }

                if (items.Count == 1)
                {
                    await ProcessProductsResponseAsSingleProduct(items);

                    StandardInventoryItemDetailCache.Type = "EAN13";
                    StandardInventoryItemDetailCache.SerialNumber = "";
                    StandardInventoryItemDetailCache.GTINs.Clear();
                    StandardInventoryItemDetailCache.GTINs.Add(productCode);

                    ret = true;
                }
                else if (items.Count > 1)
                {
                    Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 1);
                    NavigationHelper.GoToPageWithoutThreadSafety("..?Content=" + Uri.EscapeDataString(responseString), true);
                    Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 0);
                    ret =  true;
                }
                else
                {
                    Debug.WriteString($"[winlss] ItemDetailViewModel.cs ProcessNewlyScannedBarcode productCode not found {productCode}");
                    Alerts.DisplayUnknownCodeAlert();
                    ret = false;
                }
            }
            else if (httpStatus.IsSuccess && responseString == "[]")
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs ProcessNewlyScannedBarcode productCode not found {productCode}");
                Alerts.DisplayUnknownCodeAlert();
                ret = false;
            }
            else
            {
                Alerts.DisplayHttpErrorAlert();
                ret = false;
            }

            return ret;
        }

        

        /// <summary>
        /// Sends the scan to the lookup for its type. Any other type shows the unknown-code alert,
        /// and any exception, for example from DataMatrix parsing, is logged and yields false.
        /// </summary>
        private async Task<bool> StandardInventoryProcessNewlyScannedBarcode(Barcode barcode)
        {
            bool ret = false;

            try
            {
                string productCode = "";

                if (barcode.BarcodeType == "DATAMATRIX")
                {
                    var dataMatrix = DataMatrixCode.ParseDataMatrix(barcode.Text);
                    productCode = dataMatrix.ProductCode;

                    ret = await StandardInventoryProcessNewlyScannedBarcodeContinueDatamatrix(dataMatrix);
                }
                else if (barcode.BarcodeType == "EAN13")
                {
                    productCode = barcode.Text;

                    ret = await StandardInventoryProcessNewlyScannedBarcodeContinueEAN13(productCode);
                }
                else
                {
                    Debug.WriteString($"[winlss] ItemDetailViewModel.cs ProcessNewlyScannedBarcode unknown barcode.BarcodeType {barcode.BarcodeType}");
                    Alerts.DisplayUnknownCodeAlert();
                    ret =  false;
                }
            }
            catch (Exception e)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs ProcessNewlyScannedBarcode {e.Message}");
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Returns whether the count was saved; a failed or unreadable save shows the HTTP error
        /// alert.
        /// </summary>
        private async Task<bool> SaveNewItemQuantityContinue(bool updateDosageItemCount = true)
        {
            bool saved = false;
            try
            {
                var client = new HttpHelper();
                // Turns a decimal comma into a point so the invariant-culture parse accepts it,
                // e.g. "2,5" becomes "2.5" and posts 2.5.
                ActualtemQuantityToSave = ActualtemQuantityToSave.Replace(",", ".");
                var jsonPostData = new DosageItemPost[]
                {
                    new DosageItemPost
                    {
                        LssStockId = ActualLssStockIdToSave,
                        InStock = float.Parse(ActualtemQuantityToSave, CultureInfo.InvariantCulture)
                    }
                };

                // The endpoint receives a one-element JSON array holding the stock id and the new
                // in-stock value.
                string jsonData = JsonConvert.SerializeObject(jsonPostData);
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs SaveNewItemQuantityContinue jsonData jsonData {jsonData}");

                var status = new OptionalParam<bool>();
                var responseString = await client.PostDataApiWithKey(WinLSS.Helpers.AppSession.Instance.Token, jsonData, "dosage", status);
                // Success is taken from the HTTP status only when the reply is not checked. With
                // the default true, the reply must carry the exact message "Successfully saved".
                saved = status.IsSuccess;
                if (updateDosageItemCount)
                {
                    var jsonResponse = JsonConvert.DeserializeObject<ServerDosagePostResponse>(responseString);
                    Debug.WriteString($"[winlss] ItemDetailViewModel.cs SaveNewItemQuantityContinue PutDataWithApiKey response {responseString}");
                    saved = jsonResponse?.Message == "Successfully saved";
                    if (saved)
                    {
                        Debug.WriteString($"[winlss] ItemDetailViewModel.cs SaveNewItemQuantityContinue jsonResponse.Message == Successfully saved continuing with UpdateDosageItemCountInUpRightCorner");
                        // After a confirmed save, the item count shown in the corner is refreshed
                        // from the server.
                        await UpdateDosageItemCountInUpRightCorner();

                        // Marks the row the list opened as visited and drops the reference, so a
                        // later save on this page does not mark it again.
                        if (InventoryItemDetailModel.ActiveObjectInDetail != null)
                        {
                            InventoryItemDetailModel.ActiveObjectInDetail.ItemVisited = "√";
                            InventoryItemDetailModel.ActiveObjectInDetail = null;
                        }
                    }
                    else
                    {
                        Debug.WriteString($"[winlss] ItemDetailViewModel.cs SaveNewItemQuantityContinue jsonResponse.Message not saved {jsonResponse.Message}");
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs SaveNewItemQuantity Exception {e.Message}");
                saved = false;
            }

            // Every failure path, whether HTTP, message mismatch or exception, ends here and shows
            // the error alert once.
            if (!saved)
            {
                Alerts.DisplayHttpErrorAlert();
            }
            return saved;
        }

        /// <summary>
        /// Claims the redirect flag; if it was already 1, another save or redirect is running and
        /// this call does nothing. That early return leaves the flag and spinner to their current
        /// owner. Every other path hides the spinner and clears the flag at the end, even after an
        /// exception.
        /// </summary>
        private async Task SaveNewItemQuantity(Barcode newScannedBarcode = null)
        {
            try
            {
                Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantity");

                if (Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 1) == 1)
                {
                    Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantity GoToConfirmSendPage blocked");
                    return;
                }

                await Device.InvokeOnMainThreadAsync(async () => {
                    BoxViewSpinningIconVisibility = true;
                });

                if (newScannedBarcode != null)
                {
                    Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantity call this.StandardInventoryProcessNewlyScannedBarcode");
                    // With a scan, the new code is looked up first, and the previous item's
                    // snapshot is posted only if the lookup found something. An unknown code posts
                    // nothing and leaves the old item and count on screen.
                    if (await StandardInventoryProcessNewlyScannedBarcode(newScannedBarcode))
                    {
                        Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantity item found running SaveNewItemQuantityContinue");
                        await SaveNewItemQuantityContinue();
                    }
                    else
                    {
                        Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveNewItemQuantity item not found");
                    }
                }
                else
                {
                    // Without a scan a save ends the visit and returns to the list; a failed save
                    // stays on the page. With a scan the page stays open showing the newly loaded
                    // product.
                    if (await SaveNewItemQuantityContinue())
                    {
                        NavigationHelper.GoToPageWithoutThreadSafety("..", true);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs SaveNewItemQuantity Exception {e.Message}");
            }

            // Runs after success, failure or exception alike, so the spinner never stays visible
            // and the flag is released.
            Shell.Current.Dispatcher.BeginInvokeOnMainThread(() => {
                BoxViewSpinningIconVisibility = false;
            });
            Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsPageRedirectedNow, 0);
        }

        

        /// <summary>
        /// Takes the same count and stock-id snapshot as OnGoBack and OnBarcodeScanned, then saves;
        /// a successful save returns to the list.
        /// </summary>
        public async Task SaveButtonOnClickSaveNewItem()
        {
            ActualtemQuantityToSave = ItemQuantityToSave;
            ActualLssStockIdToSave = ((ServerProductResponseDataItem)dataItem).LssStockId;

            await SaveNewItemQuantity();
        }

        public async Task SaveButtonOnClick()
        {
            Debug.WriteString("[winlss] ItemDetailViewModel.cs SaveButtonOnCLick");
            await SaveButtonOnClickSaveNewItem();
        }

        /// <summary>
        /// Subtracts one with no lower bound, so "0" becomes "-1"; OnGoBack treats any count of
        /// zero or less as nothing to save. Text that is not an integer throws and is logged.
        /// </summary>
        public Task MinusButtonOnClick()
        {
            try
            {
                this.ItemQuantityToSave = (int.Parse(this.ItemQuantityToSave) - 1).ToString();
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs PlusButtonOnClick this.ItemQuantity {ItemQuantityToSave}");
            }
            catch (Exception e)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs MinusButtonOnClick exception {e.Message}");
            }

            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Setting Content unescapes the text, deserializes one item and fills all display fields
        /// and the quantity. A JSON or missing-field error is logged, and fields already set stay
        /// as they are.
        /// </summary>
        public string Content
        {
            get => _content;
            set
            {
                _content = Uri.UnescapeDataString(value ?? string.Empty);
                OnPropertyChanged();

                try
                {
                    dataItem = JsonConvert.DeserializeObject<ServerProductResponseDataItem>(_content);
                    var item = dataItem as ServerProductResponseDataItem;
                    ItemName = item?.Name;
                    ItemNameSuplement = item?.Suplement;
                    // The code shown is Rzl and Code joined with no separator.
                    ItemCode = item.Rzl + item.Code;
                    ItemProducer = item.Producer;
                    // "F2" uses the current culture, so the comma is turned into a point, e.g.
                    // 12.5 under a comma-decimal culture gives "12,50" then "12.50". The property
                    // setter then appends "€".
                    ItemPurchasePrice = item.PurchasePrice.ToString("F2").Replace(",", ".");
                    ItemSalePrice = item.SalePrice.ToString("F2").Replace(",", ".");

                    if (item.Expiration != null)
                    {
                        DateTime parsedDate;
                        // The "/" in "MM/yy" is the culture's date separator, so a dot-separated
                        // culture yields "MM.yy"; the Replace restores "MM/yy". Text that does not
                        // parse is shown raw, with dots turned into slashes.
                        if (DateTime.TryParse(item.Expiration, out parsedDate))
                        {
                            Debug.WriteString($"[winlss] ItemDetailViewModel.cs parsed date: {parsedDate}");
                            ItemExpirationDate = parsedDate.ToString("MM/yy").Replace(".", "/");
                        }
                        else
                        {
                            Debug.WriteString($"[winlss] ItemDetailViewModel.cs Expiration: date could not be parsed");
                            ItemExpirationDate = item.Expiration.Replace(".", "/");
                        }
                    }
                    else
                    {
                        ItemExpirationDate = "";
                    }

                    ItemLot = item.Lot;
                    ItemVAT = item.InputVAT.ToString();

                    // With the show-all-counts setting off, the item's quantity is forced to 1
                    // before it is used below.
                    if (ApplicationSettings.IsDisplayAllItemsCountsActive == false)
                    {
                        item.Quantity = 1;
                    }

                    // The stored count survives only when show-all-counts is on and hide-count is
                    // off; in every other combination the starting value is "1".
                    ItemQuantityToSave = ApplicationSettings.IsHideCountOfAllItemsActive ? "1": item.Quantity.ToString();

                    if (ApplicationSettings.IsHideCountOfAllItemsActive)
                    {
                        // With counts hidden, the label shows only the stock number. Otherwise
                        // AdditionalQuantityInfo and " ks / " come before it.
                        StockNo = "Sklad č. " + item.StockNo;
                    }
                    else
                    {
                        StockNo = $"{item.AdditionalQuantityInfo} ks / Sklad č. " + item.StockNo;
                    }
                    


                    Debug.WriteString($"[winlss] ItemDetailViewModel.cs this._content is ServerProductResponseDataItem");
                }
                catch (Exception e)
                {
                    // Logs the line of the throwing frame, which is 0 when no debug symbols are
                    // available.
                    StackTrace stackTrace = new StackTrace(e, true);
                    int line = stackTrace.GetFrame(0).GetFileLineNumber();
                    Debug.WriteString($"[winlss] ItemDetailViewModel.cs Exception {e.Message} {line}");
                }


                try
                {
                    IsItemProcessedCountVisible = true;
                }
                catch (Exception e)
                {
                    Debug.WriteString($"[winlss] ItemDetailViewModel.cs Exception {e.Message}");
                }

                // The raw text is cleared once processed, so the getter returns "" afterwards; the
                // data lives on in dataItem and the display properties.
                _content = "";
            }
        }

        /// <summary>
        /// Stores the entry and subscribes to scans, which OnPageDisappearing undoes. It focuses
        /// and selects the count after 400 ms, and after another 200 ms refreshes the corner count
        /// from the server.
        /// </summary>
        public async Task OnPageAppearing(Entry borderEntry)
        {
            BoxViewSpinningIconVisibility = false;
            _borderEntry = borderEntry;

            Debug.WriteString("[winlss] ItemDetailViewModel.cs OnPageAppearing");
            Scanner.Instance.BarcodeScanned += OnBarcodeScanned;
            await Task.Delay(400);
            _borderEntry.Focus();
            _borderEntry.CursorPosition = 0;
            _borderEntry.SelectionLength = _borderEntry.Text?.Length ?? 0;

            Debug.WriteString("[winlss] ItemDetailViewModel.cs OnPageAppearing calling UpdateDosageItemCountInUpRightCorner");
            await Task.Delay(200);
            await UpdateDosageItemCountInUpRightCorner();        
            
            Shell.Current.Dispatcher.BeginInvokeOnMainThread(() => {
                // Shows the cached count, which UpdateDosageItemCountInUpRightCorner replaced on
                // success; if that call failed, the last cached value is shown.
                ItemsProcessedCount = WinLSS.Helpers.AppSession.Instance.CachedCountOfItemsInDosage.ToString();
            });
             
        }

        public Task OnPageDisappearing()
        {
            try
            {
                Debug.WriteString("[winlss] ItemDetailViewModel.cs OnPageDisappearing");
                // Unsubscribing here stops a page that is no longer shown from reacting to scans.
                Scanner.Instance.BarcodeScanned -= OnBarcodeScanned;
            }
            catch (Exception e)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs OnPageDisappearing {e.Message}");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Fetches the number of items in the dosage and queues the label update on the main
        /// thread. It also stores the value in the session cache so other screens can show it
        /// without a request. Any failure is logged and leaves both unchanged.
        /// </summary>
        public async Task UpdateDosageItemCountInUpRightCorner()
        {
            try
            {
                var client = new HttpHelper();
                var responseString = await client.GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, "", "dosage/itemscount", null, true);
                    
                ServerItemsCountResponse serverItemsCountResponse = JsonConvert.DeserializeObject<ServerItemsCountResponse>(responseString);
            
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs UpdateDosageItemCountInUpRightCorner dosage/itemscount responseString -> {responseString}");
                
                Shell.Current.Dispatcher.BeginInvokeOnMainThread(() => {
                   ItemsProcessedCount = serverItemsCountResponse.ItemsCount.ToString();
                });

                WinLSS.Helpers.AppSession.Instance.CachedCountOfItemsInDosage = serverItemsCountResponse.ItemsCount;
            }
            catch (Exception e)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs UpdateDosageItemCountInUpRightCorner exception {e.Message}");
            }
        }

        /// <summary>
        /// Handles each scanner event while the page is visible. A scan of the same item adds one
        /// to the count. A scan of a different item saves the current count and then loads the new
        /// product, or sends its match list up one level.
        /// </summary>
        protected async void OnBarcodeScanned(object sender, EventArgs e)
        {
            try
            {
                // Exchange returns the previous value, so only the first of overlapping scans
                // proceeds. The flag stays 1 until this handler ends, which drops scans that
                // arrive during a save.
                if (Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsProcessingBarcode, 1) == 1)
                {
                  Debug.WriteString($"[winlss] ItemDetailViewModel.cs OnGoBack return");
                  return;
                }

                // Scans arriving while an alert is open are dropped and the flag is released
                // straight away.
                if (WinLSS.Helpers.AppSession.IsAlertShowing)
                {
                    Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsProcessingBarcode, 0);
                    return;
                }

                var barcode = Scanner.Instance?.Barcode;

                if (barcode != null)
                {
                    if (barcode.BarcodeType != "DATAMATRIX" && barcode.BarcodeType != "EAN13")
                    {
                        Debug.WriteString($"[winlss] ItemDetailViewModel.cs OnBarcodeScanned BarcodeType not allowed {barcode.BarcodeType}");
                        Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsProcessingBarcode, 0);
                        return;
                    }

                    bool isThisNewlyScannedBarcodeDifferentItem = false;
                    Debug.WriteString($"[winlss] ItemDetailViewModel.cs OnBarcodeScanned {barcode.Text}");

                    DataMatrixCode dataMatrix = null;
                    if (barcode.BarcodeType == "DATAMATRIX")
                    {
                        dataMatrix = DataMatrixCode.ParseDataMatrix(barcode.Text);
                    }

                    // EAN13 scan, shown item from EAN13: it is a different item only if the GTIN
                    // is not among the cached GTINs.
                    if (barcode.BarcodeType == "EAN13")
                    {
                        if (StandardInventoryItemDetailCache.Type == "EAN13")
                        {
                            if (!StandardInventoryItemDetailCache.GTINs.Contains(barcode.Text))
                            {
                                isThisNewlyScannedBarcodeDifferentItem = true;
                            }
                        }
                        else if (StandardInventoryItemDetailCache.Type == "DATAMATRIX" || StandardInventoryItemDetailCache.Type == "CLICK_ON_ITEM")
                        {
                            // Shown item from a DataMatrix or a list click: an EAN13 counts as the
                            // same item only if its GTIN maps to exactly one stock entry and is
                            // cached. A GTIN with, say, two lots returns 2 and is treated as a
                            // different item.
                            if (await CheckItemCountByGtin(barcode.Text) == 1)
                            {
                                if (!StandardInventoryItemDetailCache.GTINs.Contains(barcode.Text))
                                {
                                    isThisNewlyScannedBarcodeDifferentItem = true;
                                }
                            }
                            else
                            {
                                Debug.WriteString($"[winlss] ItemDetailViewModel.cs OnBarcodeScanned previously scanned barcode type DATAMATRIX or CLICK_ON_ITEM");
                                isThisNewlyScannedBarcodeDifferentItem = true;
                            }
                        }
                    }
                    else if (barcode.BarcodeType == "DATAMATRIX")
                    {
                        if (StandardInventoryItemDetailCache.Type == "EAN13")
                        {
                            // DataMatrix scan against an EAN13 item compares only the product
                            // code, since no serial was recorded.
                            if (!StandardInventoryItemDetailCache.GTINs.Contains(dataMatrix.ProductCode))
                            {
                                isThisNewlyScannedBarcodeDifferentItem = true;
                            }
                        }
                        else if (StandardInventoryItemDetailCache.Type == "DATAMATRIX" || StandardInventoryItemDetailCache.Type == "CLICK_ON_ITEM")
                        {
                            // DataMatrix against DataMatrix or click: a new product code, or the
                            // same code with a different serial, counts as a different item. For
                            // example, serial "A" then serial "B" of one product triggers a save.
                            if (!StandardInventoryItemDetailCache.GTINs.Contains(dataMatrix.ProductCode))
                            {
                                isThisNewlyScannedBarcodeDifferentItem = true;
                            }
                            else
                            {
                                if (dataMatrix.SerialNumber != StandardInventoryItemDetailCache.SerialNumber)
                                {
                                    isThisNewlyScannedBarcodeDifferentItem = true;
                                }
                            }
                        }
                    }

                    Debug.WriteString($"[winlss] ItemDetailViewModel.cs OnBarcodeScanned isThisNewlyScannedBarcodeDifferentItem {isThisNewlyScannedBarcodeDifferentItem}");

                    if (isThisNewlyScannedBarcodeDifferentItem == false)
                    {
                        // Same item: adds one to the displayed count. Non-integer text throws and
                        // goes to the catch, which releases the flag.
                        ItemQuantityToSave = (int.Parse(this.ItemQuantityToSave) + 1).ToString();
                        Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsProcessingBarcode, 0);
                        return;
                    }

                    Debug.WriteString($"[winlss] ItemDetailViewModel.cs OnBarcodeScanned running SaveNewItemQuantity");
                    // Snapshot of the old item's count and stock id, taken before
                    // SaveNewItemQuantity replaces the page contents with the new product.
                    ActualtemQuantityToSave = ItemQuantityToSave;
                      ActualLssStockIdToSave = ((ServerProductResponseDataItem)dataItem).LssStockId;
                      await SaveNewItemQuantity(barcode);
                }
            }
            catch (Exception exception)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs OnBarcodeScanned Exception: {exception.Message}");
                Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsProcessingBarcode, 0);
                return;
            }

            // Released only after the whole save has finished, so the gate covers the entire
            // lookup and post.
            Interlocked.Exchange(ref WinLSS.Helpers.AppSession.Instance.IsProcessingBarcode, 0);
        }

        /// <summary>
        /// Count shown in the corner of the page; it is set from the server reply or from the
        /// session cache.
        /// </summary>
        public string ItemsProcessedCount
        {
            get { return _itemsProcessedCount; }
            set { SetProperty(ref _itemsProcessedCount, value); }
        }
        public bool IsItemProcessedCountVisible
        {
            get { return _isItemProcessedCountVisible; }
            set { SetProperty(ref _isItemProcessedCountVisible, value); }
        }

        /// <summary>
        /// Bound to the busy indicator that SaveNewItemQuantity shows during a save.
        /// </summary>
        public bool BoxViewSpinningIconVisibility
        {
            get { return _boxViewSpinningIconVisibility; }
            set { SetProperty(ref _boxViewSpinningIconVisibility, value);  }
        }

        string _itemCode;
        public string ItemCode
        {
            get => _itemCode; set
            {
                SetProperty(ref _itemCode, value);
            }
        }

        string _itemQuantity;
        /// <summary>
        /// The setter queues SetProperty on the main thread, so reading the getter right after a
        /// set can still return the previous value.
        /// </summary>
        public string ItemQuantityToSave
        {
            get => _itemQuantity;
            set
            {
                Shell.Current.Dispatcher.BeginInvokeOnMainThread(() =>
                {
                    SetProperty(ref _itemQuantity, value);
                });
               
            }
        }

        string _stockNo;
        public string StockNo
        {
            get => _stockNo;
            set
            {
                SetProperty(ref _stockNo, value);
            }
        }

        string _itemName;
        public string ItemName
        {
            get => _itemName;
            set
            {
                SetProperty(ref _itemName, value);
            }
        }

        string _itemNameSuplement;
        public string ItemNameSuplement
        {
            get => _itemNameSuplement;
            set
            {
                SetProperty(ref _itemNameSuplement, value);
            }
        }

        string _itemPurchasePrice;
        public string ItemPurchasePrice
        {
            get => _itemPurchasePrice;
            set
            {
                // The stored text includes the symbol, e.g. "12.50" is kept as "12.50€"; the sale
                // price below does the same.
                SetProperty(ref _itemPurchasePrice, value + "€");
            }
        }
        string _itemSalePrice;
        public string ItemSalePrice
        {
            get => _itemSalePrice;
            set
            {
                SetProperty(ref _itemSalePrice, value + "€");
            }
        }

        string _itemVAT;
        public string ItemVAT
        {
            get => _itemVAT;
            set
            {
                // The VAT rate is stored with "%" appended, e.g. "20" becomes "20%".
                SetProperty(ref _itemVAT, value + "%");
            }
        }

        public string DosageItemId { get; set; }

        string _itemExpirationDate;
        public string ItemExpirationDate
        {
            get => _itemExpirationDate;
            set
            {
                SetProperty(ref _itemExpirationDate, value);
            }
        }

        string _itemLot;
        public string ItemLot
        {
            get => _itemLot;
            set
            {
                SetProperty(ref _itemLot, value);
            }
        }

        public string Barcode { get; set; }

        string _itemProducer;
        public string ItemProducer
        {
            get => _itemProducer;
            set
            {
                SetProperty(ref _itemProducer, value);
            }
        }
    }
}
