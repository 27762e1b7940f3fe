// Stand-in for DevExpress.XamarinForms.DataGrid's declarative parts the app subclasses: GridColumnSummary, SwipeItem, AdvancedColumnLayout.
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataGrid
{
    public class GridColumnSummary : BindableObject
    {
    }

    public class SwipeItem : BindableObject
    {
    }

    public class AdvancedColumnLayout : BindableObject
    {
    }
}
