// Stand-in for DevExpress.XamarinForms.DataForm's option enums used by the app's form code.
namespace DevExpress.XamarinForms.DataForm
{
    public enum DataFormLabelPosition
    {
        Left,
        Top
    }

    public enum CommitMode
    {
        Input,
        LostFocus
    }
}
