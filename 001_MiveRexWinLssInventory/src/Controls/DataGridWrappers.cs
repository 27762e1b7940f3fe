/*
 * Re-exposes DevExpress grid layout and style types unchanged under the app's namespace, adding no
 * members of their own.
 */
using DevExpress.XamarinForms.DataGrid;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Controls
{
	public class AdvancedColumnLayout : DevExpress.XamarinForms.DataGrid.AdvancedColumnLayout
	{
	}

	public class CellStyle : DevExpress.XamarinForms.DataGrid.CellStyle
	{
	}

	public class ColumnHeaderStyle : DevExpress.XamarinForms.DataGrid.ColumnHeaderStyle
	{
	}
}
