// Stand-in for DevExpress.XamarinForms.DataGrid's option enums used by the app's grid code.
namespace DevExpress.XamarinForms.DataGrid
{
    public enum AutoGenerateColumnsMode
    {
        None,
        Auto,
        Grouped
    }

    public enum GridSortMode
    {
        None,
        Single,
        Multiple
    }

    public enum AutoFilterCondition
    {
        Like,
        Equals,
        Contains
    }

    /// <summary>
    /// The grid part a gesture hit (the app spells the header member this way).
    /// </summary>
    public enum DataGridElement
    {
        Cell,
        ColumHeader
    }
}
