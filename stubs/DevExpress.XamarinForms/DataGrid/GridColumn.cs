// Stand-in for DevExpress.XamarinForms.DataGrid.GridColumn and its TextColumn and CheckBoxColumn: a column's field, sort and auto-filter settings.
using DevExpress.Data;
using DevExpress.Utils;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataGrid
{
    /// <summary>
    /// Nothing here reads these settings, so no column sorts or filters as in the DevExpress grid.
    /// </summary>
    public abstract class GridColumn : BindableObject
    {
        public string FieldName { get; set; }

        public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;

        public ColumnSortOrder SortOrder { get; set; }

        public int SortIndex { get; set; } = -1;

        public bool AllowAutoFilter { get; set; } = true;

        public AutoFilterCondition AutoFilterCondition { get; set; }

        public object AutoFilterValue { get; set; }

        public bool ImmediateUpdateAutoFilter { get; set; } = true;

        public UnboundColumnType UnboundType { get; set; }

        public string UnboundExpression { get; set; }
    }

    public class TextColumn : GridColumn
    {
    }

    public class CheckBoxColumn : GridColumn
    {
    }
}
