// Stand-in for DevExpress.XamarinForms.Editors.CheckEdit: a check box view whose IsChecked binds two-way.
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors
{
    public class CheckEdit : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(CheckEdit), false, BindingMode.TwoWay);
        public static readonly BindableProperty CheckBoxColorProperty = BindableProperty.Create(nameof(CheckBoxColor), typeof(Color), typeof(CheckEdit), Color.Default);

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public Color CheckBoxColor
        {
            get { return (Color)GetValue(CheckBoxColorProperty); }
            set { SetValue(CheckBoxColorProperty, value); }
        }

        /// <summary>
        /// What a touch does: flips IsChecked (unchecked or undetermined becomes checked); a
        /// disabled box ignores it.
        /// </summary>
        public void Toggle()
        {
            if (!IsEnabled)
            {
                return;
            }
            IsChecked = IsChecked != true;
        }
    }
}
