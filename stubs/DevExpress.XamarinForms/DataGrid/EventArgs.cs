// Stand-in for DevExpress.XamarinForms.DataGrid's event arguments: gesture, unbound column data and selection change.
using System;

namespace DevExpress.XamarinForms.DataGrid
{
    public class DataGridGestureEventArgs : EventArgs
    {
        public DataGridGestureEventArgs(DataGridElement element)
        {
            Element = element;
        }

        public DataGridElement Element { get; }
    }

    /// <summary>
    /// The grid asks for (IsGetData) or hands over (IsSetData) an unbound cell's Value.
    /// </summary>
    public class GridColumnDataEventArgs : EventArgs
    {
        public GridColumnDataEventArgs(GridColumn column, int rowHandle, object item, bool isGetData, object value)
        {
            Column = column;
            RowHandle = rowHandle;
            Item = item;
            IsGetData = isGetData;
            Value = value;
        }

        public GridColumn Column { get; }

        public int RowHandle { get; }

        public object Item { get; }

        public bool IsGetData { get; }

        public bool IsSetData
        {
            get { return !IsGetData; }
        }

        public object Value { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(int rowHandle)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; }
    }
}
