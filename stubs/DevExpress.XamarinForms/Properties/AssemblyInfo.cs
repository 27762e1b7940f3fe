// Stand-in for DevExpress.XamarinForms' XAML namespace mapping: the editors schema the app's XAML uses.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/xamarin/2014/forms/editors", "DevExpress.XamarinForms.Editors")]
