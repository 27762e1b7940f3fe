/*
 * Names of setup rows, used as the SetupItem.Name values of the seeded rows.
 */
namespace MiveRex.WinLssInventory.Setup
{
    public class SetupVariables
    {
        public const string Server = "Server";
        public const string DeviceName = "DeviceName";
        public const string Language = "Language";
        public const string UserPin = "UserPin";
        public const string Scanner = "Scanner";
        public const string PageSize = "PageSize";
    }
}
