/*
 * Mutable holder for a result from async methods, which cannot take ref or out parameters;
 * IsSuccess starts at default, false for bool.
 */
using MiveRex.WinLssInventory.JsonTemplates;
using DevExpress.XamarinForms.DataGrid;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.UI.Views;

namespace MiveRex.WinLssInventory.Helpers
{
    public class OptionalParam<T> where T : struct
    {
        public T IsSuccess { get; set; }

        public OptionalParam()
        {
            IsSuccess = default(T);
        }
    }

    


}
