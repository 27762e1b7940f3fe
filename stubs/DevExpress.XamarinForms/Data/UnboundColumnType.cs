// Stand-in for DevExpress.Data.UnboundColumnType: the value type of a column not bound to a data field.
namespace DevExpress.Data
{
    public enum UnboundColumnType
    {
        Bound
    }
}
