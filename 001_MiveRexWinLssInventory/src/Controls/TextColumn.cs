/*
 * Extends the DevExpress grid and text column so that sorting and filtering are reported to bound
 * commands as strings. A tap on a column header rebuilds a comma-separated sort expression from
 * the sorted columns and passes it to SortCommand. A change of the grid's ActualFilterString turns
 * each auto-filter value into a Filter model and passes the JSON list to FilterCommand. Both paths
 * use a column's SerializedField in place of FieldName when the column is an ICustomColumn and
 * that field is set. Unbound column data requests are wrapped in UnboundColumnDataCommandArgs,
 * whose Value setter writes straight back to the grid's event args.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;
using DevExpress.XamarinForms.DataGrid;
using Xamarin.CommunityToolkit.ObjectModel;
using System.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using MiveRex.WinLssInventory.Enums;
using MiveRex.WinLssInventory.Models;
using Newtonsoft.Json;
using MiveRex.WinLssInventory.Helpers;

namespace MiveRex.WinLssInventory.Controls
{
    /// <summary>
    /// A text column whose SerializedField, when set, replaces FieldName in the sort expression and
    /// filter JSON the grid sends out.
    /// </summary>
    public class TextColumn : DevExpress.XamarinForms.DataGrid.TextColumn, ICustomColumn
    {
        #region Bindable Properties

        public static readonly BindableProperty SerializedFieldProperty =
        BindableProperty.Create("SerializedField", typeof(string), typeof(TextColumn), default(string), BindingMode.TwoWay);

        #endregion Bindable Properties

        public string SerializedField
        {
            get
            {
                return (string)GetValue(SerializedFieldProperty);
            }
            set
            {
                SetValue(SerializedFieldProperty, value);
            }
        }

        public TextColumn() : base()
        {
            // Turns off immediate auto-filter updates, so the filter value is not applied as each
            // character is typed.
            ImmediateUpdateAutoFilter = false;
        }
    }

    public partial class DataGrid : DevExpress.XamarinForms.DataGrid.DataGridView
    {
        #region Bindable Properties 

        public static readonly BindableProperty FilterCommandProperty = BindableProperty.Create("FilterCommand", typeof(IAsyncCommand<string>), typeof(MiveRex.WinLssInventory.Controls.DataGrid), null, BindingMode.TwoWay);

        public static readonly BindableProperty SortCommandProperty = BindableProperty.Create("SortCommand", typeof(IAsyncCommand<string>), typeof(MiveRex.WinLssInventory.Controls.DataGrid), null, BindingMode.TwoWay);

        public static readonly BindableProperty CustomUnboundColumnDataCommandProperty = BindableProperty.Create("CustomUnboundColumnDataCommand", typeof(IAsyncCommand<UnboundColumnDataCommandArgs>), typeof(MiveRex.WinLssInventory.Controls.DataGrid), null, BindingMode.TwoWay);

        #endregion Bindable Properties

        /// <summary>
        /// Holds the last expression built by RebuildSortExpression, e.g. "+Name,-Date"; it is
        /// empty when no column is sorted.
        /// </summary>
        public string SortExpression { get; set; }

        public IAsyncCommand<string> FilterCommand
        {
            get
            {
                return (IAsyncCommand<string>)GetValue(FilterCommandProperty);
            }
            set
            {
                SetValue(FilterCommandProperty, value);
            }
        }
        public IAsyncCommand<string> SortCommand
        {
            get
            {
                return (IAsyncCommand<string>)GetValue(SortCommandProperty);
            }
            set
            {
                SetValue(SortCommandProperty, value);
            }
        }
        public IAsyncCommand<UnboundColumnDataCommandArgs> CustomUnboundColumnDataCommand
        {
            get
            {
                return (IAsyncCommand<UnboundColumnDataCommandArgs>)GetValue(CustomUnboundColumnDataCommandProperty);
            }
            set
            {
                SetValue(CustomUnboundColumnDataCommandProperty, value);
            }
        }

        public DataGrid() : base()
        {
            AutoGenerateColumnsMode = AutoGenerateColumnsMode.Grouped;
            SortMode = GridSortMode.Single;
            // Routes header taps, unbound data requests and selection changes to the handlers
            // below.
            Tap += DataGrid_Tap;
            CustomUnboundColumnData += DataGrid_CustomUnboundColumnData;
            SelectionChanged += Datagrid_SelectionChanged;
        }

        /// <summary>
        /// Maps Ascending to "+" and Descending to "-"; any other order yields an empty prefix,
        /// though RebuildSortExpression never passes None.
        /// </summary>
        private string SortOrderDirection(ColumnSortOrder order)
        {
            string sortOrder = string.Empty;
            if (order == ColumnSortOrder.Ascending)
            {
                sortOrder = "+";
            }
            else if (order == ColumnSortOrder.Descending)
            {
                sortOrder = "-";
            }
            return sortOrder;
        }
        private void RebuildSortExpression()
        {
            SortExpression = string.Empty;
            StringBuilder sortExpression = new StringBuilder();
            // Keeps columns whose AllowSort is True or Default and that have a sort order, ordered
            // by SortIndex so that the primary sort key comes first.
            List<GridColumn> sortedColumns = Columns.Where(c => (c.AllowSort == DefaultBoolean.True || c.AllowSort == DefaultBoolean.Default) && c.SortOrder != ColumnSortOrder.None).OrderBy(c => c.SortIndex).ToList();
            foreach (GridColumn column in sortedColumns)
            {
                // An ICustomColumn whose SerializedField is null falls back to FieldName, as does
                // any other column.
                string fieldName = (column as ICustomColumn)?.SerializedField ?? column.FieldName;
                if (sortExpression.Length > 0)
                {
                    sortExpression.Append(",");
                }
                // Example: Name ascending at SortIndex 0 and Date descending at SortIndex 1 give
                // "+Name,-Date".
                sortExpression.AppendFormat("{0}{1}", SortOrderDirection(column.SortOrder), fieldName);
            }
            SortExpression = sortExpression.ToString();
            if (SortCommand != null)
            {
                // Runs even when no column is sorted, passing an empty string; the returned task
                // is not awaited.
                SortCommand.ExecuteAsync(SortExpression);
            }
        }
        /// <summary>
        /// Equals and any condition not listed map to Select; Like maps to Search and Contains to
        /// FullText.
        /// </summary>
        private FilterType GetFilterType(GridColumn column)
        {
            FilterType retVal = FilterType.Select;
            if (column.AutoFilterCondition == AutoFilterCondition.Equals)
            {
                retVal = FilterType.Select;
            }
            else if (column.AutoFilterCondition == AutoFilterCondition.Like)
            {
                retVal = FilterType.Search;
            }
            else if (column.AutoFilterCondition == AutoFilterCondition.Contains)
            {
                retVal = FilterType.FullText;
            }
            return retVal;
        }
        /// <summary>
        /// Pairs with GetFilterType: Search gets StartsWith, FullText gets Anywhere, and Select
        /// gets null parameters.
        /// </summary>
        private FilterParams GetFilterParam(GridColumn column)
        {
            FilterParams retVal = null;
            if (column.AutoFilterCondition == AutoFilterCondition.Like)
            {
                retVal = new FilterParams { StartsWith = true };
            }
            else if (column.AutoFilterCondition == AutoFilterCondition.Contains)
            {
                retVal = new FilterParams { Anywhere = true };
            }
            return retVal;
        }
        /// <summary>
        /// Check columns filter on a boolean; every other column filters on its text.
        /// </summary>
        private FilterDataType GetFilterDataType(GridColumn column)
        {
            return column is CheckBoxColumn ? FilterDataType.Boolean : FilterDataType.String;
        }
        private string GetFilterValue(GridColumn column)
        {
            return Converter.ToString(column.AutoFilterValue);
        }
        /// <summary>
        /// Builds the JSON array sent to FilterCommand; with no filtered columns it serializes an
        /// empty list, "[]".
        /// </summary>
        private string CreateFilterQuery()
        {
            List<MiveRex.WinLssInventory.Models.Filter> filters = new List<MiveRex.WinLssInventory.Models.Filter>();
            // Every column that allows auto-filtering is checked, whether or not it currently has
            // a value.
            List<GridColumn> filterColumns = Columns.Where(c => c.AllowAutoFilter).ToList();
            foreach (GridColumn column in filterColumns)
            {
                string value = GetFilterValue(column);
                if (value != null)
                {
                    var fieldName = (column as ICustomColumn)?.SerializedField ?? column.FieldName;
                    MiveRex.WinLssInventory.Models.Filter filter = new MiveRex.WinLssInventory.Models.Filter();
                    filter.FieldName = fieldName;
                    filter.FilterType = GetFilterType(column);
                    filter.DataType = GetFilterDataType(column);
                    filter.Parameters = GetFilterParam(column);
                    filter.Value = value;
                    filters.Add(filter);
                }
            }
            return JsonConvert.SerializeObject(filters);
        }
        private void DataGrid_Tap(object sender, DataGridGestureEventArgs e)
        {
            // Taps on cells and other elements leave the sort expression unchanged.
            if (e.Element == DataGridElement.ColumHeader)
            {
                RebuildSortExpression();
            }
        }
        private void DataGrid_CustomUnboundColumnData(object sender, GridColumnDataEventArgs e)
        {
            if (CustomUnboundColumnDataCommand != null)
            {
                // The wrapper lets the command read the column and row and set Value back into the
                // grid's event args.
                UnboundColumnDataCommandArgs args = new UnboundColumnDataCommandArgs(sender, e);
                // Not awaited, so the grid sees only the work the command finishes before
                // ExecuteAsync returns.
                CustomUnboundColumnDataCommand.ExecuteAsync(args);
            }
        }
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Any change of the grid's filter rebuilds the whole filter list from all filterable
            // columns, not just the one edited.
            if (propertyName == "ActualFilterString")
            {
                if (FilterCommand != null)
                {
                    string filter = CreateFilterQuery();
                    FilterCommand.ExecuteAsync(filter);
                }
            }
        }
        private void Datagrid_SelectionChanged(object sender, DevExpress.XamarinForms.DataGrid.SelectionChangedEventArgs e)
        {
            // Only non-negative row handles are scrolled into view; negative handles are ignored.
            if (e.RowHandle >= 0)
            {
                ScrollToRow(e.RowHandle);
            }
        }
    }

    /// <summary>
    /// Subclasses the DevExpress swipe item unchanged under this namespace.
    /// </summary>
    public class SwipeItem : DevExpress.XamarinForms.DataGrid.SwipeItem
    {
        public SwipeItem() : base()
        {
        }
    }
    /// <summary>
    /// Subclasses the DevExpress total summary style unchanged under this namespace.
    /// </summary>
    public class TotalSummaryStyle : DevExpress.XamarinForms.DataGrid.TotalSummaryStyle
    {
        public TotalSummaryStyle() : base()
        {

        }
    }
    /// <summary>
    /// Hands a command the grid's unbound-column request. Every property reads from or writes to
    /// the wrapped event args, so the constructor must receive a non-null args object.
    /// </summary>
    public class UnboundColumnDataCommandArgs
    {
        GridColumnDataEventArgs eventArgs = null;

        public object Sender { get; set; }
        public string FieldName
        {
            get
            {
                return eventArgs.Column.FieldName;
            }
        }
        public int UnboundType
        {
            get
            {
                // Exposes the column's unbound type as the enum's integer value rather than as the
                // DevExpress type.
                return (int)eventArgs.Column.UnboundType;
            }
        }
        public string UnboundExpression
        {
            get
            {
                return eventArgs.Column.UnboundExpression;
            }
        }
        public object Value
        {
            get
            {
                return eventArgs.Value;
            }
            set
            {
                // Writes to the grid's event args, which is how a command supplies the column's
                // data.
                eventArgs.Value = value;
            }
        }
        public bool IsGetData
        {
            get
            {
                return eventArgs.IsGetData;
            }
        }
        public bool IsSetData
        {
            get
            {
                return eventArgs.IsSetData;
            }
        }
        public object Item
        {
            get
            {
                return eventArgs.Item;
            }
        }
        public int RowHandle
        {
            get
            {
                return eventArgs.RowHandle;
            }
        }
        public UnboundColumnDataCommandArgs(object sender, GridColumnDataEventArgs args)
        {
            eventArgs = args;
            this.Sender = sender;
        }
    }
}
