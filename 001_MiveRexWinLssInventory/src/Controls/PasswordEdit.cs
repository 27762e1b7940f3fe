/*
 * Subclasses the DevExpress password editor unchanged and exposes it under this namespace.
 */
namespace MiveRex.WinLssInventory.Controls
{
    public class PasswordEdit : DevExpress.XamarinForms.Editors.PasswordEdit
    {
        public PasswordEdit() : base()
        {
        }
    }
}
