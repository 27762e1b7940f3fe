/*
 * Subclasses the DevExpress multiline editor unchanged and exposes it under this namespace.
 */
namespace MiveRex.WinLssInventory.Controls
{
    public class MultilineEdit : DevExpress.XamarinForms.Editors.MultilineEdit
    {
        public MultilineEdit() : base()
        {
        }
    }
}
