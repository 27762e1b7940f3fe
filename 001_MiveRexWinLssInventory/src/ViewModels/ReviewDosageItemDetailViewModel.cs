/*
 * Shows one dosage item that arrives through Shell navigation as URL-escaped JSON, lets the user
 * change its quantity, and sends that quantity back to the server. Setting Content deserializes
 * the item into dataItem and fills the display properties. OnPageAppearing focuses and selects the
 * quantity entry, then loads the dosage item count from "dosage/itemscount". The plus and minus
 * buttons change ItemQuantityToSave as an integer string. The Save button and the keyboard return
 * both reach UpdateProductItemQuantity, which PUTs the quantity to "dosage" and then navigates
 * back, so Content must have been set before a save.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MiveRex.WinLssInventory.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Debug = MiveRex.WinLssInventory.Helpers.Debug;
using MiveRex.WinLssInventory.JsonTemplates;
using MiveRex.WinLssInventory.Services;
using WinLSS.Helpers;

namespace MiveRex.WinLssInventory.ViewModels
{
    /// <summary>
    /// Maps the "Content" navigation query parameter onto the Content property, so navigating here
    /// with that parameter runs its setter.
    /// </summary>
    [QueryProperty(nameof(Content), nameof(Content))]
    public class ReviewDosageItemDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// The quantity entry handed over by the page on appearing, kept so it can be focused and
        /// its text selected.
        /// </summary>
        private Entry _borderEntry;
        /// <summary>
        /// Holds the deserialized item as object; UpdateProductItemQuantity casts it back to read
        /// DosageItemId, and stays null if Content was never successfully set.
        /// </summary>
        private object dataItem;

        /// <summary>
        /// Reset to "" at the end of the Content setter, so the getter returns an empty string
        /// after any set.
        /// </summary>
        private string _content;
        

        /// <summary>
        /// Text of the item count shown on the page, filled from the server response or from the
        /// cached count.
        /// </summary>
        private string _itemsProcessedCount;


        private bool _isItemProcessedCountVisible;

        private bool _boxViewSpinningIconVisibility;


        private string _itemCode;

        /// <summary>
        /// Backing field of ItemQuantityToSave, kept as text because it binds to an entry; it is
        /// parsed on each plus, minus and save.
        /// </summary>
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
        /// Commands bound by the page; the appearing and return commands receive the quantity Entry
        /// as their parameter.
        /// </summary>
        public AsyncCommand<Entry> PageAppearingCommand { get; }
        public AsyncCommand PageDisappearingCommand { get; }
        public AsyncCommand MinusButtonOnClickCommand { get;}
        public AsyncCommand PlusButtonOnClickCommand { get;}
       
        public AsyncCommand SaveButtonOnClickCommand { get; }
        public AsyncCommand<Entry> ItemQuantityEntryOnReturnCommand { get; }
        public AsyncCommand OnGoBackCommand { get; }
        public ReviewDosageItemDetailViewModel()
        {
          
       
            this.PageAppearingCommand = new  AsyncCommand<Entry>(OnPageAppearing);
            this.PageDisappearingCommand = new AsyncCommand(OnPageDisappearing);
            this.MinusButtonOnClickCommand = new AsyncCommand(this.MinusButtonOnClick);
            this.PlusButtonOnClickCommand = new AsyncCommand(this.PlusButtonOnClick);
            this.SaveButtonOnClickCommand = new AsyncCommand(this.SaveButtonOnClick);
            this.ItemQuantityEntryOnReturnCommand = new AsyncCommand<Entry>(ItemQuantityEntryOnReturn);
            this.OnGoBackCommand = new AsyncCommand(this.OnGoBack);
        }
        
        /// <summary>
        /// Unless the IsGoBackFromDetailsOnKeyboardSubmitInactive setting is on, pressing return
        /// saves exactly as the Save button does, which also navigates back; with the setting on,
        /// return does nothing.
        /// </summary>
        public  async Task ItemQuantityEntryOnReturn(Entry entry)
        {
            if (!ApplicationSettings.IsGoBackFromDetailsOnKeyboardSubmitInactive)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(ItemQuantityEntryOnReturn)} {entry.Text}");

                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(ItemQuantityEntryOnReturn)} {nameof(SaveButtonOnClickEditItemCount)}");
               await SaveButtonOnClickEditItemCount();


            }
        }

        /// <summary>
        /// ".." moves one level up the Shell route without saving the quantity.
        /// </summary>
        public Task OnGoBack()
        {
            Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(OnGoBack)}");
            NavigationHelper.GoToPage("..", true);
            return Task.CompletedTask;
        }

        public Task PlusButtonOnClick()
        {
            try
            {
                // int.Parse accepts only whole numbers, so "3" becomes "4", while "2.5" or empty
                // text throws, is caught and logged, and leaves the quantity unchanged. Because
                // the setter queues its change on the main thread, the log line below may still
                // show the old value.
                ItemQuantityToSave = (int.Parse(ItemQuantityToSave) + 1).ToString();
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(PlusButtonOnClick)} this.ItemQuantity {ItemQuantityToSave}");
            }
            catch (Exception ex)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(PlusButtonOnClick)} exception {ex.Message}");
            }
            return Task.CompletedTask;
        }

        private async Task UpdateProductItemQuantity()
        {
            try
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(UpdateProductItemQuantity)}");
                var httpHelper = new HttpHelper();

                var newDepItem = new DosageItemPut();

                // Commas become dots before an invariant-culture parse, so both "2,5" and "2.5"
                // give 2.5, unlike the plus and minus buttons, which accept only integers.
                var saveItemQuantityToSaveReplaced =ItemQuantityToSave.Replace(',','.');

                newDepItem.InStock = float.Parse(saveItemQuantityToSaveReplaced, CultureInfo.InvariantCulture);
                // When dataItem is null because Content never deserialized, this throws, the catch
                // below logs it, and the page stays open.
                newDepItem.DosageItemId = ((ServerDosageResponseDataItem)this.dataItem).DosageItemId;

                var putObject = new ClientDosagePutRequest();
                putObject.Items.Add(newDepItem);

                var jsonData = JsonConvert.SerializeObject(putObject);
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(UpdateProductItemQuantity)} jsonData jsonData {jsonData}");
                // Passed to PutDataWithApiKey; it is not read again in this method.
                OptionalParam<bool> httpStatus = new OptionalParam<bool>();

                // The response is only logged. Any response that does not throw leads on to the
                // navigation below, while an exception skips it.
                var responseString = await httpHelper.PutDataWithApiKey(AppSession.Instance.Token, jsonData, "dosage", httpStatus);
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(UpdateProductItemQuantity)} PutDataWithApiKey response {responseString}");
            
                // Returns one level up after the PUT, so a successful save closes this page.
                NavigationHelper.GoToPageWithoutThreadSafety("..", animate: true);
          
            }

            catch (Exception ex)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(UpdateProductItemQuantity)} Exception " + ex.Message);
            }
        }
        /// <summary>
        /// Shared path for both the Save button and the keyboard return.
        /// </summary>
        public async Task SaveButtonOnClickEditItemCount()
        {
            await this.UpdateProductItemQuantity();
        }


        public  async Task SaveButtonOnClick()
        {

            Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(SaveButtonOnClickEditItemCount)}");

            await SaveButtonOnClickEditItemCount();

        }

        public Task MinusButtonOnClick()
        {
            
            try
            {
               
                    // As with plus, only integers parse, and there is no lower bound, so "0"
                    // becomes "-1".
                    ItemQuantityToSave = (int.Parse(ItemQuantityToSave) - 1).ToString();
                    Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(PlusButtonOnClick)} this.ItemQuantity {ItemQuantityToSave}");
               
            }
            catch (Exception ex)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(MinusButtonOnClick)} exception {ex.Message}");
            }
            return Task.CompletedTask;
        }

        
        public string Content
        {

            get => _content;
            set
            {


              // Query values arrive URL-escaped. Null becomes empty, which deserializes to null,
              // and the property reads below then throw, are caught, and leave earlier values in
              // place.
              _content= Uri.UnescapeDataString(value ?? string.Empty);
                OnPropertyChanged(nameof(Content));

                try
                {
                    Debug.WriteString($"[winlss] ItemDetailViewModel.cs set {nameof(Content)} this._content {_content}");
                    dataItem = JsonConvert.DeserializeObject<ServerDosageResponseDataItem>(_content);

                    ServerDosageResponseDataItem currentItem = dataItem as ServerDosageResponseDataItem;
                    ItemName = currentItem.Name;
                    ItemNameSuplement = currentItem.Suplement;
                    Barcode = currentItem.BarCode;
                    // Rzl and Code are joined with no separator.
                    this.ItemCode = currentItem.Rzl + currentItem.Code;
                    this.ItemProducer = currentItem.Producer;
                    // "F2" formats with the current culture, so under a comma culture 12.5 gives
                    // "12,50", which becomes "12.50"; the setter then appends "€" to give
                    // "12.50€".
                    this.ItemPurchasePrice = currentItem.PurchasePrice.ToString("F2").Replace(",", ".");
                    this.ItemSalePrice = currentItem.SalePrice.ToString("F2").Replace(",", ".");
                    // In a custom format "/" stands for the culture's date separator, so a culture
                    // using "." yields "03.25", which the Replace turns into "03/25"; a missing
                    // expiration shows as empty.
                    if (currentItem.Expiration != null)
                        this.ItemExpirationDate = currentItem.Expiration.Value.ToString("MM/yy").Replace(".", "/");
                    else
                    {
                        this.ItemExpirationDate = "";
                    }
                    this.DosageItemId = currentItem.DosageItemId;
                    
                    this.ItemLot = currentItem.Lot;
                    // The ItemVAT setter appends "%".
                    this.ItemVAT = currentItem.InputVAT.ToString();
                    // Quantity is converted with the current culture, so a fractional value makes
                    // later plus or minus presses fail in int.Parse.
                    this.ItemQuantityToSave = currentItem.Quantity.ToString();
                    this.StockNo = "Sklad č. " + currentItem.StockNo.ToString();
                    Debug.WriteString(
                        $"[winlss] ItemDetailViewModel.cs this._content is ServerDosageResponseDataItem");
                }
                catch (Exception ex)
                {
                    Debug.WriteString($"[winlss] {ex.Message}");
                }

                // The raw JSON is not kept after the fields are filled.
                _content = "";
            }
        }


        

        /// <summary>
        /// On page appearing, the first entry item will focus,
        /// </summary>
        public async Task OnPageAppearing(Entry borderEntry)
        {
            this.BoxViewSpinningIconVisibility = false;
            _borderEntry = borderEntry;
            Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(OnPageAppearing)}");
            // After 400 ms the entry is focused and its whole text is selected from position 0, so
            // typing replaces the current quantity.
            await Task.Delay(400);
            _borderEntry.Focus();
            _borderEntry.CursorPosition = 0;
            _borderEntry.SelectionLength = _borderEntry.Text != null ? _borderEntry.Text.Length : 0;
            Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(OnPageAppearing)} calling {nameof(UpdateDosageItemCountInUpRightCorner)}");
            await Task.Delay(200);
            await this.UpdateDosageItemCountInUpRightCorner();
            // Queued after the refresh finishes, so on success it repeats the fresh count, while
            // on failure it shows the previously cached count.
            Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
            {
            
                this.ItemsProcessedCount = AppSession.Instance.CachedCountOfItemsInDosage.ToString();
            });

        }

        public Task OnPageDisappearing()
        {
            try
            {

              
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(OnPageDisappearing)}");
            }
            catch (Exception ex)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(OnPageDisappearing)} {ex.Message}");
            }

            return Task.CompletedTask;
        }


        /// <summary>
        /// Sets count of items.
        /// API getting called every time to
        /// get real number of the items
        /// </summary>
        public async Task UpdateDosageItemCountInUpRightCorner()
        {
            try
            {
               
                

                var httpHelper = new HttpHelper();


                // Plain GET with an empty second argument, returning the count JSON.
                var responseString = await httpHelper.GetDataWithApiKey(AppSession.Instance.Token, "", "dosage/itemscount");
            

                var response =
                    JsonConvert.DeserializeObject<ServerItemsCountResponse>(
                        responseString);

                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(UpdateDosageItemCountInUpRightCorner)} dosage/itemscount responseString -> " + responseString);
                
                // The displayed count is updated on the main thread, but the cache below is
                // written at once, so the cache can change before the label does.
                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                {

                    this.ItemsProcessedCount = response.ItemsCount.ToString();
                });
                // OnPageAppearing reads this cache after the call, including when the request
                // failed.
                AppSession.Instance.CachedCountOfItemsInDosage = response.ItemsCount;

              


            }
            catch (Exception ex)
            {
                Debug.WriteString($"[winlss] ItemDetailViewModel.cs {nameof(UpdateDosageItemCountInUpRightCorner)} exception " + ex.Message);
            }
        }

        public string ItemsProcessedCount
        {
            get => _itemsProcessedCount;

            set => SetProperty(ref _itemsProcessedCount, value);
        }

        public bool IsItemProcessedCountVisible
        {
            get => _isItemProcessedCountVisible;

            set => SetProperty(ref _isItemProcessedCountVisible, value);
        }
        

        public bool BoxViewSpinningIconVisibility
        {
            get => _boxViewSpinningIconVisibility;

            set => SetProperty(ref _boxViewSpinningIconVisibility, value);
        }


        public string ItemCode
        {
            get => _itemCode;
            set => SetProperty(ref _itemCode, value);
        }

        /// <summary>
        /// The setter queues the change on the main thread and returns at once, so the getter can
        /// return the old value until the queued action runs.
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

        public string StockNo
        {
            get => _stockNo;
            set => SetProperty(ref _stockNo, value);
        }
        public string ItemName
        {
            get => _itemName;
            set => SetProperty(ref _itemName, value);
        }

        public string ItemNameSuplement
        {
            get => _itemNameSuplement;
            set => SetProperty(ref _itemNameSuplement, value);
        }

        /// <summary>
        /// "€" is appended on every set, so writing the getter's value back would give "€€".
        /// </summary>
        public string ItemPurchasePrice
        {
            get => _itemPurchasePrice;

            set => SetProperty(ref _itemPurchasePrice, value + "€");
        }

        public string ItemSalePrice
        {
            get => _itemSalePrice;

            // Same suffix rule as ItemPurchasePrice.
            set => SetProperty(ref _itemSalePrice, value + "€");
        }

        public string ItemVAT
        {
            get => _itemVAT;

            // Stores the value with "%" appended.
            set => SetProperty(ref _itemVAT, value + "%");
        }

        /// <summary>
        /// Plain auto-property with no change notification; the save reads the id from dataItem,
        /// not from here.
        /// </summary>
        public string DosageItemId
        {
            get;
            set;
        }

        

        public string ItemExpirationDate
        {
            get => _itemExpirationDate;

            set => SetProperty(ref _itemExpirationDate, value);
        }


        public string ItemLot
        {
            get => _itemLot;

            set => SetProperty(ref _itemLot, value);
        }
        /// <summary>
        /// Set from the item's BarCode, with no change notification, so bindings do not see later
        /// changes.
        /// </summary>
        public string Barcode
        {
            get;
            set;
        }

        public string ItemProducer
        {
            get => this._itemProducer;
            set => SetProperty(ref this._itemProducer, value);
        }

    }
}
