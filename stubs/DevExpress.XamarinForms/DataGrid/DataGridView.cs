// Stand-in for DevExpress.XamarinForms.DataGrid.DataGridView: the grid view's settings, columns and events (no rows are drawn here).
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataGrid
{
    public class DataGridView : View
    {
        public static readonly BindableProperty ColumnHeaderStyleProperty = BindableProperty.Create(nameof(ColumnHeaderStyle), typeof(ColumnHeaderStyle), typeof(DataGridView), null);
        public static readonly BindableProperty ColumnHeaderHeightProperty = BindableProperty.Create(nameof(ColumnHeaderHeight), typeof(double), typeof(DataGridView), -1d);
        public static readonly BindableProperty CellStyleProperty = BindableProperty.Create(nameof(CellStyle), typeof(CellStyle), typeof(DataGridView), null);
        public static readonly BindableProperty TotalSummaryStyleProperty = BindableProperty.Create(nameof(TotalSummaryStyle), typeof(TotalSummaryStyle), typeof(DataGridView), null);

        public ColumnHeaderStyle ColumnHeaderStyle
        {
            get { return (ColumnHeaderStyle)GetValue(ColumnHeaderStyleProperty); }
            set { SetValue(ColumnHeaderStyleProperty, value); }
        }

        public double ColumnHeaderHeight
        {
            get { return (double)GetValue(ColumnHeaderHeightProperty); }
            set { SetValue(ColumnHeaderHeightProperty, value); }
        }

        public CellStyle CellStyle
        {
            get { return (CellStyle)GetValue(CellStyleProperty); }
            set { SetValue(CellStyleProperty, value); }
        }

        public TotalSummaryStyle TotalSummaryStyle
        {
            get { return (TotalSummaryStyle)GetValue(TotalSummaryStyleProperty); }
            set { SetValue(TotalSummaryStyleProperty, value); }
        }

        public AutoGenerateColumnsMode AutoGenerateColumnsMode { get; set; }

        public GridSortMode SortMode { get; set; }

        public IList<GridColumn> Columns { get; } = new List<GridColumn>();

        /// <summary>
        /// Nothing in this stub raises Tap, CustomUnboundColumnData or SelectionChanged, while the
        /// DevExpress grid raises them on taps, for unbound cells and on selection changes.
        /// </summary>
        public event EventHandler<DataGridGestureEventArgs> Tap;

        public event EventHandler<GridColumnDataEventArgs> CustomUnboundColumnData;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>
        /// Brings a row into view; with no rows drawn there is nothing to scroll.
        /// </summary>
        public void ScrollToRow(int rowHandle)
        {
        }
    }
}
