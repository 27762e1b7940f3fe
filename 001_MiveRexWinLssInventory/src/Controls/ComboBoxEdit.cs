/*
 * Subclasses the DevExpress combo box editor without adding behavior, so views can use this
 * namespace's type.
 */
using DevExpress.XamarinForms.Editors;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Controls
{
    public class ComboBoxEdit : DevExpress.XamarinForms.Editors.ComboBoxEdit
    {
        public ComboBoxEdit() : base()
        {

        }
    }
}
