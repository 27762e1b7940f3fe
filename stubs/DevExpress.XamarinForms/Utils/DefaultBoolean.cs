// Stand-in for DevExpress.Utils.DefaultBoolean: a three-state option (true, false, or the control's default).
namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}
