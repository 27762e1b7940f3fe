namespace MiveRex.WinLssInventory.Controls
{
    /// <summary>
    /// Column type exposing a field name as a settable string.
    /// </summary>
    public interface ICustomColumn
    {
        string SerializedField { get; set; }
    }
}
