// Stand-in for DevExpress.XamarinForms.DataForm.DataFormValidationEventArgs: the values being validated and the errors found.
using System;
using System.Collections.Generic;

namespace DevExpress.XamarinForms.DataForm
{
    public class DataFormValidationEventArgs : EventArgs
    {
        public DataFormValidationEventArgs(IReadOnlyDictionary<string, object> newValues)
        {
            NewValues = newValues;
        }

        public IReadOnlyDictionary<string, object> NewValues { get; }

        /// <summary>
        /// Error message by field name.
        /// </summary>
        public IDictionary<string, string> Errors { get; } = new Dictionary<string, string>();

        public bool HasErrors { get; set; }
    }
}
