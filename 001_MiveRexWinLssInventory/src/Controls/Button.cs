/*
 * Wraps the DevExpress simple button under this namespace and adds no behavior.
 */
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Controls
{
    public class Button : DevExpress.XamarinForms.Editors.SimpleButton
    {
        public Button() : base()
        {
        }
    }
}
