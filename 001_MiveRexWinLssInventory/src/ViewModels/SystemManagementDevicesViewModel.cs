/*
 * Backs a page that lists other devices holding items in an open dosage and lets the user take
 * over one device's data. On appearing, it asks the server for this device's own item count and
 * stores that count, plus the open-dosage flag derived from it, in AppSession. It then reloads
 * DeviceItems from the server's list of other devices. CloneDevice reads that flag: while this
 * device has an open dosage it only shows an error, otherwise it asks for confirmation and sends
 * the takeover request. Dialogs and follow-up work run on the main thread through Shell's
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.JsonTemplates;
using MiveRex.WinLssInventory.Models;
using WinLSS.Helpers;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.ViewModels
{
    class SystemManagementDevicesViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Bound to the loading spinner; it is true while OnPageAppearing fetches data.
        /// </summary>
        private bool _stackLayoutSpinningIconVisibility;

        #endregion

        #region Properties 

        /// <summary>
        /// Rebuilt on each page appearance; it holds only devices whose open-dosage item count is
        /// nonzero.
        /// </summary>
        public ObservableCollection<DeviceItemModel> DeviceItems { get; }
        public AsyncCommand OnPageAppearingCommand { get; }
        public AsyncCommand OnGoBackCommand { get; }
        public AsyncCommand<DeviceItemModel> CloneDeviceCommand { get; }

        #endregion

        public SystemManagementDevicesViewModel()
        {
            OnPageAppearingCommand = new AsyncCommand(OnPageAppearing);
            DeviceItems = new ObservableCollection<DeviceItemModel>();
            OnGoBackCommand = new AsyncCommand(OnGoBack);
            CloneDeviceCommand = new AsyncCommand<DeviceItemModel>(CloneDevice);
        }

        /// <summary>
        /// Runs through CloneDeviceCommand with the tapped device. The decision uses
        /// AppSession.Instance.IsDosageOpened as OnPageAppearing last set it, not a fresh server
        /// check.
        /// </summary>
        public async Task CloneDevice(DeviceItemModel item)
        {
            try
            {
                if (!AppSession.Instance.IsDosageOpened)
                {

                    // BeginInvokeOnMainThread queues the lambda and returns, so the command
                    // finishes before the user answers. The outer catch only sees failures raised
                    // before the lambda is queued.
                    Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                    {
                        bool state = false;

                        state = await Application.Current.MainPage.DisplayAlert(
                        Properties.Resources.SystemManagementDevicesPageConfirmClone,
                        string.Format(Properties.Resources.SystemManagementDevicesPageConfirmCloneQuestion, item.DeviceName),
                        Properties.Resources.Yes,
                        Properties.Resources.No);

                        // Only a Yes answer sends the request; No just logs.
                        if (state)
                        {
                            try
                            {
                                Debug.WriteString("[winlss] SystemManagementDevicesViewModel CloneDevice " + item.DeviceName);
                                HttpHelper httpHelper = new HttpHelper();
                                // The tapped device's DeviceId is appended to the request path.
                                var responseString = await httpHelper.PutDataWithApiKey(AppSession.Instance.Token,"", "device/steal/" + item.DeviceId, null);
                                Debug.WriteString("[winlss] SystemManagementDevicesViewModel CloneDevice device/steal result " + responseString);
                                var stealResponse = JsonConvert.DeserializeObject<DeviceStealResponseData>(responseString);
                                // Success is recognised only by this exact message text; any other
                                // message, or a failed request, is shown as an error.
                                if (stealResponse?.Message == "Successfully changed")
                                {
                                    Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                                    {
                                        string loc;
                                        // Only the culture name "sk" selects Slovak text, and
                                        // every other culture gets English. The count shown is the
                                        // device's ItemsInOpenDosage from the list, not a value
                                        // from the response.
                                        if (Properties.Resources.Culture.Name == "sk")
                                        {
                                            loc = "Data zo zariadenia " + item.DeviceName + " uspesne prevzate. Počet poloziek " + item.ItemsInOpenDosage;
                                        }
                                        else
                                        {
                                            loc = "Data from the device " + item.DeviceName + " successfuly retrieved. Item count " + item.ItemsInOpenDosage;
                                        }

                                        await Application.Current.MainPage.DisplayAlert(
                                            Properties.Resources.SystemManagementDevicesPageCloneSuccess,
                                            loc,
                                            "ok");
                                    });
                                }
                                else
                                {
                                    Alerts.DisplayHttpErrorAlert();
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.WriteString("[winlss] SystemManagementDevicesViewModel CloneDevice " + e.Message);
                                Alerts.DisplayHttpErrorAlert();
                            }
                        }
                        else
                        {
                            Debug.WriteString("[winlss] SystemManagementDevicesViewModel CloneDevice doesnt work");
                        }
                    });
                }
                else
                {
                    Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                    {
                        await Application.Current.MainPage.DisplayAlert(
                        Properties.Resources.Error,
                        Properties.Resources.SystemManagementDevicesPageCDosageIsOpened,
                        "ok");
                    });
                }
                
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Passes the Shell relative route "..", one level back. The work is synchronous, so it
        /// returns an already completed task.
        /// </summary>
        public Task OnGoBack()
        {
            Debug.WriteString("[winlss] SystemManagementDevicesViewModel.cs OnGoBack");
            NavigationHelper.GoToPage("..", true);
            return Task.CompletedTask;
        }

        #region OnPageAppearing
        /// <summary>
        /// The steps run in order: a 333 ms pause, spinner on, item count request, flag update,
        /// device list request, list rebuild, spinner off. An exception stops at that step, is
        /// logged and hides the spinner, leaving AppSession and DeviceItems as far as they had been
        /// updated.
        /// </summary>
        public async Task OnPageAppearing()
        {
            try
            {
                Debug.WriteString("[winlss] SystemManagementDevicesViewModel.cs OnPageAppearing");
                await Task.Delay(333);
                StackLayoutSpinningIconVisibility = true;
                HttpHelper httpHelper = new HttpHelper();
                var responseString = await httpHelper.GetDataWithApiKey(AppSession.Instance.Token, "", "dosage/itemscount",null, true);
                ServerItemsCountResponse serverResponse = JsonConvert.DeserializeObject<ServerItemsCountResponse>(responseString);
                Debug.WriteString("[winlss] SystemManagementDevicesViewModel.cs OnPageAppearing dosage/itemscount responseString -> " + responseString);

                // Both cached values come from the same response. For example, ItemsCount 12 gives
                // IsDosageOpened true, and CloneDevice then refuses to run.
                AppSession.Instance.CachedCountOfItemsInDosage = serverResponse.ItemsCount;

                AppSession.Instance.IsDosageOpened = serverResponse.ItemsCount > 0;

                OptionalParam<bool> httpStatus = new OptionalParam<bool>();

                HttpHelper httpHelper2 = new HttpHelper();


                var otherDevicesResponseString = await httpHelper2.GetDataWithApiKey(AppSession.Instance.Token,"", "device/other", httpStatus, true);

                var otherDevices = JsonConvert.DeserializeObject<List<ServerDevicesOtherResponseData>>(otherDevicesResponseString);
                // The list is cleared only after the second response has been fetched and parsed,
                // so a failure that throws before this point leaves the previous list on screen.
                DeviceItems.Clear();
                foreach (var otherDevice in otherDevices)
                {
                    Debug.WriteString("[winlss] SystemManagementDevicesViewModel.cs OnPageAppearing  foreach loop " + otherDevice.DeviceName);
                    // Devices with no items in their open dosage are left out, so nothing can be
                    // cloned from them.
                    if (otherDevice.ItemsInOpenDosage != 0)
                    {
                        DeviceItemModel item = new DeviceItemModel(otherDevice.DeviceName, otherDevice.OperatorName, "", otherDevice.DeviceId, otherDevice.ItemsInOpenDosage.ToString());
                        DeviceItems.Add(item);
                    }
                }
                StackLayoutSpinningIconVisibility = false;
            } catch(Exception e)
            {
                Debug.WriteString("[winlss] SystemManagementDevicesViewModel.cs OnPageAppearing Exception " + e.Message);
                StackLayoutSpinningIconVisibility = false;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// SetProperty raises change notification, so the bound spinner shows or hides.
        /// </summary>
        public bool StackLayoutSpinningIconVisibility
        {
            get => _stackLayoutSpinningIconVisibility;
            set => SetProperty(ref _stackLayoutSpinningIconVisibility, value);
        }

        #endregion
    }
}
