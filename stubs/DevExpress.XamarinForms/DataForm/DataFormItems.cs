// Stand-in for DevExpress.XamarinForms.DataForm's editor item types the app subclasses.
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm
{
    public class DataFormComboBoxItem : BindableObject
    {
    }

    public class DataFormNumericItem : BindableObject
    {
    }

    public class DataFormPasswordItem : BindableObject
    {
    }

    public class DataFormTextItem : BindableObject
    {
    }
}
