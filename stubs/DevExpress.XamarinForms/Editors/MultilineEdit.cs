// Stand-in for DevExpress.XamarinForms.Editors.MultilineEdit: a multi-line text editor (a Xamarin.Forms Editor).
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors
{
    public class MultilineEdit : Editor
    {
    }
}
