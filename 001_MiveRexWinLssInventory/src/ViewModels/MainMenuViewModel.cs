/*
 * Drives the main menu screen: it fills the pharmacy, operator and device labels from the shared
 * session, routes menu buttons to other pages, and handles logout after a confirmation dialog. The
 * first time the page appears in a session it asks the update server for the newest version. If
 * that version is newer, it offers a download whose progress is bound to the view and hands the
 * finished bytes to the platform update service. Each button works through an AsyncCommand built
 * in the constructor, and label, visibility and progress state flows to the view through property
 * change notifications.
 */
using System;
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.Const;
using MiveRex.WinLssInventory.Properties;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using WinLSS.Helpers;
using MiveRex.WinLssInventory.Services;

namespace MiveRex.WinLssInventory.ViewModels
{
    internal class MainMenuViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the bound properties below; the view reads them only through those
        /// properties, so the view is notified when they change.
        /// </summary>
        private string _labelPharmacyNameValue;
        private string _labelOperatorNameValue;
        private string _LabelDeviceNameValue;
        private bool _stackLayoutInventuraSystemManagementVisibility;
        private bool _boxViewDownloadVisibility;
        private double _downloadProgress;
        private bool _boxViewDownloadProgressBarVisibility;

        public AsyncCommand LogoutCommand { get; }
        public AsyncCommand InventoryButtonOnClickCommand { get; }
        public AsyncCommand SystemManagementButtonOnClickCommand { get; }
        public AsyncCommand OnPageAppearingCommand { get; }
        public AsyncCommand SystemManagementTabButtonOnClickCommand { get; }
        public AsyncCommand SystemManagementDevicesButtonOnClickCommand { get; }
        public AsyncCommand ButtonRedirectToInformationAboutInventoryOnClickCommand { get; }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Wraps each handler in an AsyncCommand so the page can bind buttons and the appearing
        /// event to them.
        /// </summary>
        public MainMenuViewModel()
        {
            LogoutCommand = new AsyncCommand(Logout);
            InventoryButtonOnClickCommand = new AsyncCommand(InventoryButtonOnClick);
            OnPageAppearingCommand = new AsyncCommand(OnPageAppearing);
            SystemManagementButtonOnClickCommand = new AsyncCommand(SystemManagementButtonOnClick);
            SystemManagementTabButtonOnClickCommand = new AsyncCommand(SystemManagementTabButtonOnClick);
            SystemManagementDevicesButtonOnClickCommand = new AsyncCommand(SystemManagementDevicesButtonOnClick);
            ButtonRedirectToInformationAboutInventoryOnClickCommand = new AsyncCommand(ButtonRedirectToInformationAboutInventoryOnClick);
        }
        public string LabelPharmacyNameValue
        {
            get { return _labelPharmacyNameValue; }
            set
            {
                SetProperty(ref _labelPharmacyNameValue, value, nameof(LabelPharmacyNameValue));
            }
        }

        public string LabelOperatorNameValue
        {
            get { return _labelOperatorNameValue; }
            set
            {
                SetProperty(ref _labelOperatorNameValue, value, nameof(LabelOperatorNameValue));
            }
        }

        /// <summary>
        /// Completes synchronously; navigation is started and not awaited, so the command finishes
        /// immediately.
        /// </summary>
        Task SystemManagementDevicesButtonOnClick()
        {
            NavigationHelper.GoToPage($"{nameof(Const.Page.SystemManagementDevicesPage)}", true);
            return Task.CompletedTask;
        }
        Task SystemManagementButtonOnClick()
        {
            NavigationHelper.GoToPage($"{nameof(Const.Page.SystemManagementSettingsPage)}", true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The session's inventory type is compared by exact, case-sensitive string; any other
        /// value, including null, leaves the user on the menu with no navigation.
        /// </summary>
        Task InventoryButtonOnClick()
        {
            if (AppSession.Instance.InventoryType == "QUICK")
            {
                NavigationHelper.GoToPage($"{nameof(Const.Page.QuickInventorySearchPage)}", true);
            }
            if (AppSession.Instance.InventoryType == "STANDARD")
            {
                NavigationHelper.GoToPage($"{nameof(Const.Page.StandardInventorySearchPage)}", true);
            }

    
            return Task.CompletedTask;
        }

        /// <summary>
        /// Each call flips the submenu panel between shown and hidden, so two taps restore the
        /// original state.
        /// </summary>
        public Task SystemManagementTabButtonOnClick()
        {
            StackLayoutInventuraSystemManagementVisibility = !StackLayoutInventuraSystemManagementVisibility;
            return Task.CompletedTask;
        }

        public string LabelDeviceNameValue
        {
            get
            {
                return _LabelDeviceNameValue;
            }
            set
            {
                SetProperty(ref _LabelDeviceNameValue, value, nameof(LabelDeviceNameValue));
            }
        }

        /// <summary>
        /// Nothing in the session changes unless the user confirms, so cancelling leaves the
        /// operator logged in.
        /// </summary>
        async Task Logout()
        {
            try
            {
                bool state = false; 
                try
                {
                    // The alert must be shown on the main thread; state is captured by the lambda
                    // and read only after the awaited dispatch completes.
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        state = await  Application.Current.MainPage.DisplayAlert(Resources.ConfirmSendPageAlert, Resources.MainMenuPageConfirmLogout, Resources.Yes, Resources.No);
                    });

                    if (state == false)
                    {
                        Helpers.Debug.WriteString($"[winlss] MainMenuViewModel.cs doesnt work");
                        return;

                    }

                    Helpers.Debug.WriteString($"[winlss] MainMenuViewModel.cs MainMenuViewModel.cs  yes");
                    // The session is marked logged out before navigating, so the login page that
                    // follows sees a logged-out state.
                    WinLSS.Helpers.AppSession.Instance.IsLoggedIn = false;
                    // The camera setting picks which login page follows, so the next login uses
                    // the same scanning method as configured.
                    if (ApplicationSettings.IsCameraUsedForScanning)
                    {
                        NavigationHelper.GoToPage("//LoginInstructionsCameraPage", true);
                    }
                    else
                    {
                        NavigationHelper.GoToPage("//LoginScannerPage", true);
                    }
                    return;
                } catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    return;
                }
            } catch (Exception e) {
                Helpers.Debug.WriteString($"[winlss] MainMenuViewModel.cs Exception: {e.Message}");
            }
        }

        /// <summary>
        /// Steps before the main-thread dispatch run inside the outer try, so a failed request, a
        /// short reply or an unparsable version is only logged. The dialog and download run later
        /// on the main thread, and this method returns without waiting for them.
        /// </summary>
        async Task CheckForUpdate() {

            try
            {
                HttpHelper httpHelper = new HttpHelper();
                string result = await httpHelper.SimpleGet($"{ApplicationSettings.UpdateURL}support/getversion.php?uid={AppSession.Instance.PharmacyBusinessId}&app=mobinventura&version=1.0");
                Helpers.Debug.WriteString(string.Format("[winlss] MainMenuViewModel.cs CheckForUpdate result {0}", result.Length));
                
                // The reply is split on '|'; part 1 is the newest version and part 3 is the hash
                // passed to the download URL. For example, "a|1.5|b|xyz" gives newest version 1.5
                // and hash "xyz". A reply with fewer than four parts throws here or below and
                // lands in the outer catch.
                string[] resultSplit = result.Split('|');

                foreach (var resultPart in resultSplit)
                {
                    Helpers.Debug.WriteString($"[winlss] MainMenuViewModel.cs CheckForUpdate {resultPart}");    
                }

                // Versions are parsed as invariant-culture decimals and compared as numbers, so
                // "1.10" reads as 1.1 and counts as lower than "1.9".
                double newestVersion = Double.Parse(resultSplit[1], System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo);
                string hash = resultSplit[3];

                double currentVersion = Double.Parse(DependencyService.Get<IUpdate>().GetAppVersion(), System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo);

                // Equal or higher installed versions end the check with no dialog.
                if (currentVersion >= newestVersion)
                {
                    Helpers.Debug.WriteString($"[winlss] MainMenuViewModel.cs CheckForUpdate currentVersion >= newestVersion {currentVersion} {newestVersion} ");
                    return;
                }
                
                // Fire-and-forget: the prompt and download are queued to the main thread, so the
                // caller's attempt counter is bumped before the user has answered.
                Shell.Current.Dispatcher.BeginInvokeOnMainThread(async () =>
                {
                    bool state = await Application.Current.MainPage.DisplayAlert("", Resources.MainMenuPageUpdateQuestion, Resources.Yes, Resources.No);
                    if (!state) {
                        return;
                    }
                    
                    // Both the overlay and the progress bar are shown only after the user accepts;
                    // declining leaves them hidden.
                    BoxViewDownloadVisibility = true;
                    BoxViewDownloadProgressBarVisibility = true;
                    
                    Helpers.Debug.WriteString($"[winlss] MainMenuViewModel.cs CheckForUpdate currentVersion {currentVersion}");
                    Helpers.Debug.WriteString($"[winlss] MainMenuViewModel.cs CheckForUpdate newestVersion {newestVersion}");
                    
                    try
                    {
                        string url = $"{ApplicationSettings.UpdateURL}support/download.php?hash=" + hash + "&status=get";
                        using (var client = new HttpClientDownloadWithProgress(url))
                        {
                            
                            // The reported percentage is scaled to the 0 to 1 range a progress bar
                            // expects, e.g. 45 becomes 0.45.
                            client.ProgressChanged += (totalFileSize, totalBytesDownloaded, progressPercentage) =>
                            {
                                Helpers.Debug.WriteString($"{progressPercentage}% ({totalBytesDownloaded}/{totalFileSize})");
                                try
                                {
                                    this.DownloadProgress = (double)progressPercentage / 100;
                                }
                                catch (Exception e)
                                {
                                    Helpers.Debug.WriteString($"[winlss] MainMenuViewModel.cs CheckForUpdate DownloadProgress Exception: {e.Message}");    
                                }
                                
                            };

                            // On completion the full downloaded buffer is handed to the platform
                            // update service under a fixed file name, and only after that call
                            // returns is the overlay hidden.
                            client.DownloadCompleted += async () =>
                            {
                                Helpers.Debug.WriteString($"[winlss] MainMenuVIewModel.cs CheckForUpdate DownloadCompleted {client.fileBytes.Length}");
                                
                                await DependencyService.Get<IUpdate>().UpdateApplication(client.fileBytes.ToArray(), "miverex.winlss.mobile.apk");
                                
                                this.BoxViewDownloadVisibility = false;                             
                            };

                            // Awaiting the download keeps the client alive inside the using block
                            // until it finishes or throws.
                            await client.StartDownload();
                        }
                    }
                    catch (Exception e)
                    {
                        Helpers.Debug.WriteString($"[winlss] MainMenuViewModel.cs CheckForUpdate Exception: {e.Message}");
                        this.BoxViewDownloadVisibility = false;
                    }

                    // The progress bar is hidden on both success and failure, once the download
                    // attempt has ended.
                    this.BoxViewDownloadProgressBarVisibility = false;
                }); //   end BeginInvokeOnMainThread

            }
            catch (Exception e)
            {
                Helpers.Debug.WriteString($"[winlss] MainMenuViewModel.cs CheckForUpdate {e.Message}");
            }
           
        }

        /// <summary>
        /// Labels are refreshed from the session on every appearance, so changes made elsewhere
        /// show up when the user returns to the menu.
        /// </summary>
        async Task OnPageAppearing() {
            try
            {
                Helpers.Debug.WriteString("[winlss] MainMenuViewModel.cs OnPageAppearing");
                this.LabelOperatorNameValue = AppSession.Instance.OperatorName;
                this.LabelDeviceNameValue = AppSession.Instance.DeviceName;
                this.LabelPharmacyNameValue = AppSession.Instance.PharmacyName;

                // The counter is raised after the check returns, and the check catches its own
                // errors, so the update check runs at most once per session value of zero.
                if (AppSession.Instance.updateAttemptCount == 0)
                {
                    await CheckForUpdate();
                    AppSession.Instance.updateAttemptCount++;
                }

                

            } catch (Exception e) {
                Helpers.Debug.WriteString($"[winlss] MainMenuViewModel.cs OnPageAppearing Exception: {e.Message}");
            }
        }

        public bool StackLayoutInventuraSystemManagementVisibility
        {
            get { return _stackLayoutInventuraSystemManagementVisibility; }
            set
            {
                _stackLayoutInventuraSystemManagementVisibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Clears the logged-in flag before opening the information page.
        /// </summary>
        public async Task ButtonRedirectToInformationAboutInventoryOnClick() {
            try {
                Helpers.Debug.WriteString("[winlss] MainMenuViewModel.cs ButtonRedirectToInformationAboutInventoryOnClick");
                AppSession.Instance.IsLoggedIn = false;
                NavigationHelper.GoToPage("InventoryInformationPage", true);
            } catch (Exception e) {
                Helpers.Debug.WriteString($"[winlss] ButtonRedirectToInformationAboutInventoryOnClick: {e.Message}");
                // On failure, the shared redirect flag is reset to 0 atomically so a failed
                // navigation does not leave it set.
                System.Threading.Interlocked.Exchange(ref AppSession.Instance.IsPageRedirectedNow, 0);
            }
        }

        /// <summary>
        /// Controls the download overlay. It is shown when the user accepts an update and hidden
        /// after the update hand-off or when the download fails.
        /// </summary>
        public bool BoxViewDownloadVisibility
        {
            get { return _boxViewDownloadVisibility; }
            set
            {
                SetProperty(ref _boxViewDownloadVisibility, value, nameof(BoxViewDownloadVisibility));
            }
        }

        /// <summary>
        /// Bound progress value in the 0 to 1 range, written from the download progress callback.
        /// </summary>
        public double DownloadProgress
        {
            get { return _downloadProgress; }
            set
            {
                SetProperty(ref _downloadProgress, value, nameof(DownloadProgress));
            }
        }

        /// <summary>
        /// Controls the progress bar, which is shown together with the overlay and hidden once the
        /// download attempt ends.
        /// </summary>
        public bool BoxViewDownloadProgressBarVisibility
        {
            get
            {
                return _boxViewDownloadProgressBarVisibility;
            }
            set
            {


                SetProperty(ref _boxViewDownloadProgressBarVisibility, value, nameof(BoxViewDownloadProgressBarVisibility));
            }
        }
    }
}
