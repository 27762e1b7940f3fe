// Stand-in for DevExpress.XamarinForms.DataForm.DataFormView: the form view's editor settings and its ValidateForm event.
using System;
using DevExpress.XamarinForms.Editors;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataForm
{
    /// <summary>
    /// This stub keeps its settings but never raises ValidateForm, so no handler runs; the
    /// DevExpress DataFormView raises it when it validates.
    /// </summary>
    public class DataFormView : View
    {
        public static readonly BindableProperty EditorPaddingProperty = BindableProperty.Create(nameof(EditorPadding), typeof(Thickness), typeof(DataFormView), default(Thickness));
        public static readonly BindableProperty ContentPaddingProperty = BindableProperty.Create(nameof(ContentPadding), typeof(Thickness), typeof(DataFormView), default(Thickness));

        public Thickness EditorPadding
        {
            get { return (Thickness)GetValue(EditorPaddingProperty); }
            set { SetValue(EditorPaddingProperty, value); }
        }

        public Thickness ContentPadding
        {
            get { return (Thickness)GetValue(ContentPaddingProperty); }
            set { SetValue(ContentPaddingProperty, value); }
        }

        public bool IsAutoGenerationEnabled { get; set; } = true;

        public DataFormLabelPosition EditorLabelPosition { get; set; }

        public Color EditorLabelColor { get; set; } = Color.Default;

        public CommitMode CommitMode { get; set; }

        public CommitMode ValidationMode { get; set; }

        public BoxMode EditorBoxMode { get; set; }

        public bool ReserveBottomTextLine { get; set; }

        /// <summary>
        /// Raised when the form's values are validated; handlers add to Errors.
        /// </summary>
        public event EventHandler<DataFormValidationEventArgs> ValidateForm;
    }
}
