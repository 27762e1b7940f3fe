namespace MiveRex.WinLssInventory.Controls
{
    /// <summary>
    /// Column type exposing a field name as a settable string.
    /// Lets the grid read a column's outgoing field name without knowing its concrete column type.
    /// </summary>
    public interface ICustomColumn
    {
        string SerializedField { get; set; }
    }
}
