namespace MiveRex.WinLssInventory.Const
{
    /// <summary>
    /// Page route names, used through nameof so a renamed member shows at compile time.
    /// </summary>
    public enum Page
    {
        QuickInventorySearchPage,
        StandardInventorySearchPage,
        SystemManagementDevicesPage,
        SystemManagementSettingsPage
    }
}
