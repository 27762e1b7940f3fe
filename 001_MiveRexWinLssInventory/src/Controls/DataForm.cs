/*
 * Sets a fixed editor layout and commit behaviour for a data form and forwards its ValidateForm
 * event to a bindable command, so a view model can validate without a code-behind handler.
 */
using DevExpress.XamarinForms.DataForm;
using DevExpress.XamarinForms.Editors;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Controls
{
    public class DataForm : DataFormView
	{
		public static readonly BindableProperty ValidateFormCommandProperty = BindableProperty.Create(nameof(ValidateFormCommand), typeof(Command<DataFormValidationEventArgs>), typeof(DataForm), null, BindingMode.TwoWay);
		public Command<DataFormValidationEventArgs> ValidateFormCommand
		{
			get { return (Command<DataFormValidationEventArgs>)GetValue(ValidateFormCommandProperty); }
			set { SetValue(ValidateFormCommandProperty, value); }
		}

		public DataForm()
		{
			// With auto generation off, editors appear only for items declared on the form.
			IsAutoGenerationEnabled = false;
			EditorLabelPosition = DataFormLabelPosition.Top;
			EditorLabelColor = Color.FromHex("#8a8d93");
			CommitMode = CommitMode.Input;
			ValidationMode = CommitMode.LostFocus;
			EditorBoxMode = BoxMode.Underlined;
			ReserveBottomTextLine = true;

			ValidateForm += DataForm_ValidateForm;
		}

		private void DataForm_ValidateForm(object sender, DataFormValidationEventArgs e)
		{
			// CanExecute gets null while Execute gets the event args, so the command's guard can't
			// inspect them.
			if (ValidateFormCommand != null && ValidateFormCommand.CanExecute(null))
			{
                ValidateFormCommand.Execute(e);
            }
		}
	}
}
