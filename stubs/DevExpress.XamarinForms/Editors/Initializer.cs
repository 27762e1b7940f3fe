// Stand-in for DevExpress.XamarinForms.Editors.Initializer: the editors need no set-up here.
namespace DevExpress.XamarinForms.Editors
{
    public static class Initializer
    {
        public static void Init()
        {
        }
    }
}
