// Stand-in for DevExpress.XamarinForms.Editors' option enums used by the app's XAML and code.
namespace DevExpress.XamarinForms.Editors
{
    public enum HorizontalIconPosition
    {
        Left,
        Right
    }

    public enum CornerMode
    {
        Round,
        Cut
    }

    public enum LoadingProgressMode
    {
        Auto,
        Manual
    }

    public enum SubmitIconVisibility
    {
        Auto,
        Always,
        Never
    }

    public enum BoxMode
    {
        Filled,
        Outlined,
        Underlined
    }

    /// <summary>
    /// Passed to AutoCompleteEdit.TextChangedCommand.
    /// </summary>
    public enum AutoCompleteEditTextChangeReason
    {
        UserInput
    }
}
