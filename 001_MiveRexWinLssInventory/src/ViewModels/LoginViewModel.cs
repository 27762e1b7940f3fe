/*
 * Runs the QR login: while the page is visible, OnBarcodeScanned is attached to Scanner.Instance,
 * screens each scan, shows the spinners and awaits ProcessQRCodeScanResult. That method parses the
 * QR text as JSON, sets the inventory type and hide-count settings and posts a login request. On a
 * successful login it fetches device data, fills AppSession, saves the device id on first login
 * and navigates to MainMenuPage. Failures end in CustomDisplayAlert, which hides the spinners,
 * shows a dialog and then clears the scan lock. The lock _isScanAlreadyRunning and
 * AppSession.IsAlertShowing together keep scans from overlapping a running login or an open
 * dialog.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.JsonTemplates;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.NativeControls;
using MiveRex.WinLssInventory.Setup;
using MiveRex.WinLssInventory.Views;
using WinLSS.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;

namespace MiveRex.WinLssInventory.ViewModels
{
    internal class LoginViewModel : ViewModelBase
    {
        private bool _boxViewSpinningIconVisibility;
        private bool _stackLayoutSpinningIconVisibility;
        /// <summary>
        /// A 0/1 lock taken with Interlocked.Exchange in OnBarcodeScanned. It is cleared at the end
        /// of that handler and again by CustomDisplayAlert once its dialog closes.
        /// </summary>
        private int _isScanAlreadyRunning;
        /// <summary>
        /// One status object serves both the login POST and the device GET, and IsSuccess is read
        /// right after each call, so a check describes only the request just made.
        /// </summary>
        private OptionalParam<bool> _httpRequestStatus;
        public LoginViewModel()
        {
            _httpRequestStatus = new OptionalParam<bool>();
            OnGoBackCommand = new AsyncCommand(OnGoBack);

            OnPageAppearingCommand = new Command(OnPageAppearing);
            OnPageDisappearingCommand = new Command(OnPageDisappearing);
        }

        public AsyncCommand ScanCommand { get; }

        public AsyncCommand OnGoBackCommand { get; }
        public Command OnPageAppearingCommand { get; }
        public Command OnPageDisappearingCommand { get; }

        /// <summary>
        /// True only when a scanner instance exists and its ClassName is non-empty and ends with
        /// "CameraScanner"; a missing instance or an empty name gives false.
        /// </summary>
        public bool IsVirtualScanner
        {
            get
            {
                var isCameraScanner = false;

                if (Scanner.Instance != null
                    && !String.IsNullOrEmpty(Scanner.Instance.ClassName))
                {
                    isCameraScanner = Scanner.Instance.ClassName.EndsWith("CameraScanner");
                }

                return isCameraScanner;
            }
        }

        public bool BoxViewSpinningIconVisibility
        {
            get => _boxViewSpinningIconVisibility;
            set => SetProperty(ref _boxViewSpinningIconVisibility, value);
        }

        public bool StackLayoutSpinningIconVisibility
        {
            get => _stackLayoutSpinningIconVisibility;
            set => SetProperty(ref _stackLayoutSpinningIconVisibility, value);
        }

        public Task OnGoBack()
        {
            NavigationHelper.GoToPage("..", true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Errors are caught here and shown as alerts.
        /// </summary>
        private async Task ProcessQRCodeScanResult(Barcode barcode)
        {
            try
            {
                // Read before anything else, since a first login later stores the device id in
                // this same field.
                bool isLoginFirstTime = (WinLSS.Helpers.AppSession.Instance.WinLssDeviceIdSaved is null);

                Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult moving on with scan");
                string qrcodeJsonString = barcode.Text;

                Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult qrcodeJsonString received");

                // Text that is not valid JSON for ServerQRCodeData throws here and is reported
                // through the outer catch with the parser's message.
                ServerQRCodeData qrCodeData = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerQRCodeData>(qrcodeJsonString);

                // Only an explicit false selects QUICK; any other value selects STANDARD, which
                // InventoryInformationViewModel shows as the second display word.
                if (qrCodeData.CheckLotExpiration == false)
                {
                    WinLSS.Helpers.AppSession.Instance.InventoryType = "QUICK";
                }
                else
                {
                    WinLSS.Helpers.AppSession.Instance.InventoryType = "STANDARD";
                }

                // When the QR code carries HideItemsCount, true sets both hide flags, but false
                // clears only the first and leaves IsHideCountOfAllItemsActiveOnly as it was; when
                // it is absent, both are cleared.
                if (qrCodeData.HideItemsCount != null)
                {
                    ApplicationSettings.IsHideCountOfAllItemsActive = (bool)qrCodeData.HideItemsCount;
                    if (ApplicationSettings.IsHideCountOfAllItemsActive == true)
                    {
                        ApplicationSettings.IsHideCountOfAllItemsActiveOnly = true;
                    }

                    Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult qrCodeData.HideItemsCount.Value {qrCodeData.HideItemsCount.Value} ");
                }
                else
                {
                    ApplicationSettings.IsHideCountOfAllItemsActive = false;
                    ApplicationSettings.IsHideCountOfAllItemsActiveOnly = false;
                }

                ClientLoginRequestData clientLoginData = new ClientLoginRequestData();
                Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult clientLoginData.DeviceId {clientLoginData.Device}");
                // On a first login the saved id is null, so the request goes out with a null
                // device id; the id to store comes back from the device call below.
                clientLoginData.Device = WinLSS.Helpers.AppSession.Instance.WinLssDeviceIdSaved;
                clientLoginData.Key = qrCodeData.Key;
                clientLoginData.DeviceName = DependencyService.Get<Services.IDeviceName>().DeviceName();

                string clientLoginDataJsonString = Newtonsoft.Json.JsonConvert.SerializeObject(clientLoginData);

                Helpers.HttpHelper rest = new Helpers.HttpHelper();

                Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult clientLoginDataJsonString prepared");
                // Posts the serialized request to the "login" endpoint with the session XApiKey.
                // The returned string is parsed in both branches below, on success and on failure
                // alike.
                string responseData = await rest.PostDataApiWithKey(WinLSS.Helpers.AppSession.Instance.XApiKey, clientLoginDataJsonString, "login", _httpRequestStatus);

                Debug.WriteString($"[winlss] PostDataApiWithKey response received");


                if (_httpRequestStatus.IsSuccess)
                {
                    Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult scanView_OnScanResult requestStatus.Value true");
                    try
                    {
                        // A body that fails to parse ends in the inner catch, which shows the
                        // exception text as an error alert.
                        ServerLoginSuccessResponseData serverLoginSuccessResponseData = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerLoginSuccessResponseData>(responseData);

                        // Exact text match; any other message on HTTP success is shown as an
                        // error.
                        if (serverLoginSuccessResponseData.Message == "Successful login")
                        {
                            WinLSS.Helpers.AppSession.Instance.Token = serverLoginSuccessResponseData.Token;

                            WinLSS.Helpers.AppSession.Instance.TimeOfLogin = DateTime.Now.ToString();

                            //Get device information
                            string deviceString = await rest.GetDataWithApiKey(WinLSS.Helpers.AppSession.Instance.Token, "", "device", _httpRequestStatus, true);
                            // A failed device request goes to the catch below, which alerts.
                            if (!_httpRequestStatus.IsSuccess)
                            {
                                // The device request just above uses the token from the login
                                // response; on failure, its body becomes the exception message
                                // shown by the inner catch.
                                throw new Exception(deviceString);
                            }

                            ServerDeviceResponseData serverDeviceResponseData = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerDeviceResponseData>(deviceString);
                            Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult anotherres  ponse {deviceString}");
                            Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult serverDeviceResponseData.PharmacyName{serverDeviceResponseData.PharmacyName}");

                            WinLSS.Helpers.AppSession.Instance.DeviceName = serverDeviceResponseData.DeviceName;
                            WinLSS.Helpers.AppSession.Instance.PharmacyName = serverDeviceResponseData.PharmacyName;
                          
                            WinLSS.Helpers.AppSession.Instance.OperatorName = qrCodeData.OperatorName;

                            WinLSS.Helpers.AppSession.Instance.PharmacyBusinessId = serverDeviceResponseData.PharmacyBusinessId;

                            Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult device id {serverDeviceResponseData.DeviceId}");

                            if (isLoginFirstTime)
                            {
                                Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult login first time");

                                SetupItem itemWinLssDeviceId = new SetupItem();
                                itemWinLssDeviceId.Visibility = (int)SetupVisibility.Private;
                                itemWinLssDeviceId.Value = serverDeviceResponseData.DeviceId;
                                itemWinLssDeviceId.Name = "WinLssDeviceId";
                                // Persists the server-assigned device id under "WinLssDeviceId"
                                // and keeps it in the session, so the next login (in this run or
                                // after a restart) sends it and takes the "not first time" branch.
                                await SetupDatabase.Current.SaveItem(itemWinLssDeviceId);
                                WinLSS.Helpers.AppSession.Instance.WinLssDeviceIdSaved = serverDeviceResponseData.DeviceId;
                            }
                            else
                            {
                                Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult login not first time");
                            }

                            // The success path never calls CustomDisplayAlert, so the spinners are
                            // hidden here before leaving the page.
                            BoxViewSpinningIconVisibility = false;
                            StackLayoutSpinningIconVisibility = false;

                            // IsLoggedIn is set only after the token, names and device id are in
                            // place, just before navigation.
                            WinLSS.Helpers.AppSession.Instance.IsLoggedIn = true;

                            NavigationHelper.GoToPage("MainMenuPage", true);
                        }
                        else
                        {
                            // An HTTP success whose message differs shows that message, and the
                            // scan lock is then cleared by CustomDisplayAlert.
                            CustomDisplayAlert(Properties.Resources.Error, serverLoginSuccessResponseData.Message, "ok");
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult exception: {ex.Message}");

                        CustomDisplayAlert(Properties.Resources.Error, ex.Message, "ok");
                    }
                }
                else
                {
                    Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult requestStatus.Value false");
                    try
                    {
                        // If the error body parses, a fixed wrong-credentials alert is shown
                        // whatever it contains; if parsing throws, the catch shows a generic alert
                        // with the raw body appended as the code.
                        var response = Newtonsoft.Json.JsonConvert.DeserializeObject<ServerLoginErrorResponseData>(responseData);
                        CustomDisplayAlert("", "Nesprávne prihlasovacie údaje", "ok");
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteString($"[winlss] LoginModel.cs ProcessQRCodeScanResult ProcessScanResult exception: {ex.Message}");

                        CustomDisplayAlert(Properties.Resources.QRCodeScanPageErrorPopup, Properties.Resources.QRCodeScanPageErrorMessageDetail1 + " \n code : " + responseData, "ok");
                    }
                }
            }
            catch (Exception ex)
            {
                CustomDisplayAlert(Properties.Resources.Error, ex.Message, "ok");
            }
        }

        /// <summary>
        /// Declared async void, so callers return at once without waiting for the dialog.
        /// IsAlertShowing stays true from the start until the dialog is closed, and
        /// OnBarcodeScanned drops scans during that time.
        /// </summary>
        private async void CustomDisplayAlert(string title, string description, string confirmString)
        {
            AppSession.IsAlertShowing = true;

            // The spinner flags are bound properties and are changed on the main thread before the
            // dialog opens.
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                BoxViewSpinningIconVisibility = false;
                StackLayoutSpinningIconVisibility = false;
            });

            await Device.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    // Completes only when the user closes the dialog, so the lock and flag below
                    // are cleared after dismissal; an exception from showing the dialog is logged
                    // and the cleanup still runs.
                    await Application.Current.MainPage.DisplayAlert(title, description, confirmString);
                }
                catch (Exception ex)
                {
                    Debug.WriteString($"[winlss] InventorySearchViewModel.cs OnBarcodeScanned Shell.Current.Dispatcher.BeginInvokeOnMainThread Exception {ex.Message} 2");
                }
            });

            Interlocked.Exchange(ref _isScanAlreadyRunning, 0);
            AppSession.IsAlertShowing = false;
        }

        public void OnPageAppearing()
        {
            Debug.WriteString($"[winlss] LoginViewModel.cs OnPageAppearing");
            // Paired with the removal in OnPageDisappearing so that one handler is attached while
            // the page is visible; without it, each appearance would add another.
            Scanner.Instance.BarcodeScanned += OnBarcodeScanned;
        }

        public void OnPageDisappearing()
        {
            Scanner.Instance.BarcodeScanned -= OnBarcodeScanned;
        }

        protected async void OnBarcodeScanned(object sender, EventArgs e)
        {
            try
            {
                var barcode = Scanner.Instance?.Barcode;

                // Checked before the null check below; a null barcode is logged as empty and gets
                // the bad-login alert there.
                if (AppSession.IsAlertShowing is true)
                {                    
                    // A scan during an open dialog is dropped here without touching the lock,
                    // which the dialog's own cleanup clears.
                    return;
                }
                
                Debug.WriteString($"[winlss] LoginViewModel.cs OnBarcodeScanned invoked! {barcode?.BarcodeType}");
                Debug.WriteString($"[winlss] LoginViewModel.cs OnBarcodeScanned invoked! {barcode?.Text}");

                // Exchange stores 1 and returns the old value: with a login in progress it returns
                // 1 and the new scan is skipped; otherwise it returns 0 and this scan owns the
                // lock.
                if (Interlocked.Exchange(ref _isScanAlreadyRunning, 1) == 1)
                {
                    Debug.WriteString("[WinLSS] LoginViewModel.cs OnBarcodeScanned Method already running, skipping...");

                    return;
                }

                // Blocks the calling thread for 200 ms after the lock is taken and before the
                // spinners are shown.
                Thread.Sleep(200);

                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    BoxViewSpinningIconVisibility = true;
                    StackLayoutSpinningIconVisibility = true;
                });

                // These early returns skip the reset at the end of the handler, so the lock is
                // released only by CustomDisplayAlert once the dialog closes.
                if (barcode == null || string.IsNullOrWhiteSpace(barcode.Text))
                {
                    CustomDisplayAlert(Properties.Resources.QRCodeScanPageErrorPopup, Properties.Resources.LoginPageBadLoginDetails, "ok");

                    return;
                }

                // Accepted types are exactly "QR_CODE" and "QRCODE"; any other, for example
                // "EAN_13", is rejected with the type appended to the message.
                if (barcode.BarcodeType != "QR_CODE" && barcode.BarcodeType != "QRCODE")
                {
                    CustomDisplayAlert(Properties.Resources.QRCodeScanPageErrorPopup, Properties.Resources.LoginBarcodeMustbeQR + ": " + barcode.BarcodeType, "ok");

                    return;
                }

                Debug.WriteString("[WinLSS] LoginViewModel.cs OnBarcodeScanned Method started...");

                try
                {
                    // Awaited, so the lock is released only after the login has finished and a
                    // second scan cannot start a parallel login.
                    await ProcessQRCodeScanResult(barcode);
                }
                finally
                {
                    Debug.WriteString("[WinLSS] LoginViewModel.cs OnBarcodeScanned Method completed...");
                }
            }
            catch (Exception ex)
            {
                Debug.WriteString($"[WinLSS] LoginViewModel.cs OnBarcodeScanned scanView_OnScanResult Exception : {ex.Message}");
                // A caught exception shows an alert and then falls through to the reset below.
                CustomDisplayAlert(Properties.Resources.Error, ex.Message, "ok");
            }

            // Reached after a completed login attempt or a caught exception, but not after the
            // early returns above.
            Interlocked.Exchange(ref _isScanAlreadyRunning, 0);
            Debug.WriteString($"[winlss] LoginViewModel.cs OnBarcodeScanned done");
        }
    }
}
