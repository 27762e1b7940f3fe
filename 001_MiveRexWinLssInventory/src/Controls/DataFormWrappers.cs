/*
 * Subclasses DevExpress data form items under the app's namespace and wraps validation event args
 * so errors can be added through a plain EventArgs reference.
 */
using DevExpress.XamarinForms.DataForm;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Controls
{
	public class DataFormComboBoxItem : DevExpress.XamarinForms.DataForm.DataFormComboBoxItem
	{
	}

	public class DataFormNumericItem : DevExpress.XamarinForms.DataForm.DataFormNumericItem
	{
	}

	public class DataFormPasswordItem : DevExpress.XamarinForms.DataForm.DataFormPasswordItem
	{
	}

	public class DataFormTextItem : DevExpress.XamarinForms.DataForm.DataFormTextItem
	{
	}

	public class DataFormValidationEventArgsWrapper
	{
		private DataFormValidationEventArgs instance;

		public IReadOnlyDictionary<string, object> NewValues
		{
			get { return instance.NewValues; }
		}

		public DataFormValidationEventArgsWrapper(EventArgs args)
		{
			// The cast throws InvalidCastException unless args is a DataFormValidationEventArgs.
			instance = (DataFormValidationEventArgs)args;
		}
		public void AddError(string key, string errorMessage)
		{
			instance.Errors.Add(key, errorMessage);
			// Each added error also sets HasErrors, so callers need no separate step.
			instance.HasErrors = true;
		}
	}
}
