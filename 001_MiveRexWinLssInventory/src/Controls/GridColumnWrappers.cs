/*
 * Subclasses DevExpress grid columns under the app's namespace; the check column adds a two-way
 * bindable string property and turns off immediate auto-filter updates.
 */
using DevExpress.XamarinForms.DataGrid;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Controls
{
	public class CheckColumn : DevExpress.XamarinForms.DataGrid.CheckBoxColumn, ICustomColumn
	{
		public static readonly BindableProperty SerializedFieldProperty = BindableProperty.Create(nameof(SerializedField), typeof(string), typeof(CheckColumn), null, BindingMode.TwoWay);
		public string SerializedField
		{
			get => (string)GetValue(SerializedFieldProperty);
			set => SetValue(SerializedFieldProperty, value);
		}

		public CheckColumn()
		{
			// Auto-filter changes on this column are not applied at once.
			ImmediateUpdateAutoFilter = false;
		}
	}

	public class ColumnSummary : DevExpress.XamarinForms.DataGrid.GridColumnSummary
	{
	}
}
