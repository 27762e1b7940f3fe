// Stand-in for DevExpress.XamarinForms.Editors.AutoCompleteEdit: an entry that runs TextChangedCommand when its text changes.
using System.Windows.Input;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Editors
{
    public class AutoCompleteEdit : TextEditBase
    {
        public static readonly BindableProperty TextChangedCommandProperty = BindableProperty.Create(nameof(TextChangedCommand), typeof(ICommand), typeof(AutoCompleteEdit), null);
        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(nameof(LabelText), typeof(string), typeof(AutoCompleteEdit), null, propertyChanged: OnLabelTextChanged);
        /// <summary>
        /// These appearance properties only store values in this stub, unlike DevExpress, where
        /// they change how the box is drawn.
        /// </summary>
        public static readonly BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(double), typeof(AutoCompleteEdit), 1d);
        public static readonly BindableProperty FocusedBorderThicknessProperty = BindableProperty.Create(nameof(FocusedBorderThickness), typeof(double), typeof(AutoCompleteEdit), 2d);
        public static readonly BindableProperty FocusedLabelColorProperty = BindableProperty.Create(nameof(FocusedLabelColor), typeof(Color), typeof(AutoCompleteEdit), Color.Default);
        public static readonly BindableProperty LoadingProgressModeProperty = BindableProperty.Create(nameof(LoadingProgressMode), typeof(LoadingProgressMode), typeof(AutoCompleteEdit), LoadingProgressMode.Auto);
        public static readonly BindableProperty SubmitIconVisibilityProperty = BindableProperty.Create(nameof(SubmitIconVisibility), typeof(SubmitIconVisibility), typeof(AutoCompleteEdit), SubmitIconVisibility.Auto);

        public AutoCompleteEdit()
        {
            TextChanged += AutoCompleteEdit_TextChanged;
        }

        /// <summary>
        /// Executed after each text change with the change reason as its parameter.
        /// </summary>
        public ICommand TextChangedCommand
        {
            get { return (ICommand)GetValue(TextChangedCommandProperty); }
            set { SetValue(TextChangedCommandProperty, value); }
        }

        /// <summary>
        /// The caption shown in the empty box, so it is also the entry's placeholder.
        /// </summary>
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public double BorderThickness
        {
            get { return (double)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public double FocusedBorderThickness
        {
            get { return (double)GetValue(FocusedBorderThicknessProperty); }
            set { SetValue(FocusedBorderThicknessProperty, value); }
        }

        public Color FocusedLabelColor
        {
            get { return (Color)GetValue(FocusedLabelColorProperty); }
            set { SetValue(FocusedLabelColorProperty, value); }
        }

        public LoadingProgressMode LoadingProgressMode
        {
            get { return (LoadingProgressMode)GetValue(LoadingProgressModeProperty); }
            set { SetValue(LoadingProgressModeProperty, value); }
        }

        public SubmitIconVisibility SubmitIconVisibility
        {
            get { return (SubmitIconVisibility)GetValue(SubmitIconVisibilityProperty); }
            set { SetValue(SubmitIconVisibilityProperty, value); }
        }

        static void OnLabelTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((AutoCompleteEdit)bindable).Placeholder = (string)newValue;
        }

        private void AutoCompleteEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            ICommand command = TextChangedCommand;
            // Every change, even one made in code, is reported as UserInput here; DevExpress also
            // reports a chosen suggestion and a change made in code as their own reasons.
            AutoCompleteEditTextChangeReason reason = AutoCompleteEditTextChangeReason.UserInput;
            if (command != null && command.CanExecute(reason))
            {
                command.Execute(reason);
            }
        }
    }
}
