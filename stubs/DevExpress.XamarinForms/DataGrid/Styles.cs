// Stand-in for DevExpress.XamarinForms.DataGrid's appearance styles (ColumnHeaderStyle, CellStyle, TotalSummaryStyle) set from App.xaml.
using Xamarin.Forms;

namespace DevExpress.XamarinForms.DataGrid
{
    /// <summary>
    /// Nothing here draws with these values; the DevExpress grid applies them to headers, cells and
    /// totals.
    /// </summary>
    public abstract class GridStyleBase : BindableObject
    {
        public Thickness Padding { get; set; }

        public double FontSize { get; set; }

        public Color FontColor { get; set; } = Color.Default;
    }

    public class ColumnHeaderStyle : GridStyleBase
    {
        public FontAttributes FontAttributes { get; set; }

        public double HorizontalLineThickness { get; set; }

        public Color BorderColor { get; set; } = Color.Default;

        public Color BackgroundColor { get; set; } = Color.Default;
    }

    public class CellStyle : GridStyleBase
    {
    }

    public class TotalSummaryStyle : GridStyleBase
    {
        public FontAttributes FontAttributes { get; set; }

        public Color BorderColor { get; set; } = Color.Default;

        public Color BackgroundColor { get; set; } = Color.Default;
    }
}
