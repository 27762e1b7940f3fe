/*
 * Subclasses the DevExpress text editor unchanged and exposes it under this namespace.
 */
namespace MiveRex.WinLssInventory.Controls
{
    public class TextEdit : DevExpress.XamarinForms.Editors.TextEdit
    {
        public TextEdit() : base()
        {

        }
    }
}
