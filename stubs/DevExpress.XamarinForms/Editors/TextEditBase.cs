// Stand-in for DevExpress.XamarinForms.Editors.TextEditBase and its editors (TextEdit, PasswordEdit, ComboBoxEdit): Xamarin.Forms entries with box appearance properties.
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors
{
    public abstract class TextEditBase : Entry
    {
        public static readonly BindableProperty BoxPaddingProperty = BindableProperty.Create(nameof(BoxPadding), typeof(Thickness), typeof(TextEditBase), default(Thickness));
        public static readonly BindableProperty IsLabelFloatingProperty = BindableProperty.Create(nameof(IsLabelFloating), typeof(bool), typeof(TextEditBase), true);

        public Thickness BoxPadding
        {
            get { return (Thickness)GetValue(BoxPaddingProperty); }
            set { SetValue(BoxPaddingProperty, value); }
        }

        public bool IsLabelFloating
        {
            get { return (bool)GetValue(IsLabelFloatingProperty); }
            set { SetValue(IsLabelFloatingProperty, value); }
        }
    }

    public class TextEdit : TextEditBase
    {
    }

    public class PasswordEdit : TextEditBase
    {
        public PasswordEdit()
        {
            IsPassword = true;
        }
    }

    public class ComboBoxEdit : TextEditBase
    {
    }
}
