using MiveRex.WinLssInventory.JsonTemplates;
using MiveRex.WinLssInventory.CyrilinObjects;
using DevExpress.XamarinForms.DataGrid;
using DevExpress.XamarinForms.DataGrid.Native;
using MiveRex.WinLssInventory.Renderers.CollectionView;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.UI.Views;
using MiveRex.WinLssInventory.CyrilinObjects.ClientProduct;

namespace MiveRex.WinLssInventory.Helpers
{
    /// <summary>
    /// A reference wrapper that lets async methods, which cannot take ref or out parameters, pass a
    /// result back. A new one reads default(T), which is false for bool.
    /// </summary>
    public class OptionalParam<T> where T : struct
    {
        public T IsSuccess { get; set; }

        public OptionalParam()
        {
            IsSuccess = default(T);
        }
    }

    


}
