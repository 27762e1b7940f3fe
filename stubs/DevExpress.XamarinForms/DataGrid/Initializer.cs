// Stand-in for DevExpress.XamarinForms.DataGrid.Initializer: the grid needs no set-up here.
namespace DevExpress.XamarinForms.DataGrid
{
    public static class Initializer
    {
        public static void Init()
        {
        }
    }
}
