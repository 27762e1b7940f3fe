// Stand-in for DevExpress.XamarinForms.DataForm.Initializer: the form needs no set-up here.
namespace DevExpress.XamarinForms.DataForm
{
    public static class Initializer
    {
        public static void Init()
        {
        }
    }
}
