/*
 * Supplies the session summary page: when the page appears, the two label properties are filled
 * from AppSession. The inventory type is mapped to one of two display words, and the login time is
 * shown as the stored string. The back command navigates one level up with "..", and disappearing
 * does nothing.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MiveRex.WinLssInventory.Helpers;
using MiveRex.WinLssInventory.JsonTemplates;
using MiveRex.WinLssInventory.Models;
using MiveRex.WinLssInventory.Services;
using MiveRex.WinLssInventory.Views;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace MiveRex.WinLssInventory.ViewModels
{
    public class InventoryInformationViewModel : ViewModelBase
    {
        private object dataItem;
        private string _content;
        private string _dateAndTimeLabelText;
        private string _inventoryTypeTestLabelText;

        public AsyncCommand PageAppearingCommand { get; }
        public AsyncCommand PageDisappearingCommand { get; }
        public AsyncCommand OnGoBackCommand { get; }

        public InventoryInformationViewModel()
        {
            PageAppearingCommand = new AsyncCommand(OnPageAppearing);
            PageDisappearingCommand = new AsyncCommand(OnPageDisappearing);
            OnGoBackCommand = new AsyncCommand(OnGoBack);
        }

        public Task OnGoBack()
        {
            Debug.WriteString($"[winlss] InventoryInformationViewModel.cs OnGoBack");
            NavigationHelper.GoToPage("..", true);
            return Task.CompletedTask;
        }

        public Task OnPageAppearing()
        {
            // Only the exact value "QUICK" gives the first word; "STANDARD", null or any other
            // value gives the second.
            InventoryTypeTestLabelText = WinLSS.Helpers.AppSession.Instance.InventoryType == "QUICK" ? "zrýchlená" : "štandardná";
            // LoginViewModel stores this as DateTime.Now.ToString() on a successful login, so its
            // format follows the current culture of the device.
            DateAndTimeLabelText = WinLSS.Helpers.AppSession.Instance.TimeOfLogin;
            return Task.CompletedTask;
        }

        public Task OnPageDisappearing()
        {
            return Task.CompletedTask;
        }


        public string DateAndTimeLabelText
        {
            get => _dateAndTimeLabelText;
            set => SetProperty(ref _dateAndTimeLabelText, value);
        }

        public string InventoryTypeTestLabelText
        {
            get => _inventoryTypeTestLabelText;
            set => SetProperty(ref _inventoryTypeTestLabelText, value);
        }
    }
}
