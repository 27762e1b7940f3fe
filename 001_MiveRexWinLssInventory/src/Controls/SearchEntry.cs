using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Controls
{
	/// <summary>
	/// Entry with bindable corner radius, border colour and padding, meant for renderers to read
	/// when drawing the field.
	/// </summary>
	public class SearchEntry : Entry
	{

		public static readonly BindableProperty CorderRadiusProperty = BindableProperty.Create(
		  propertyName: "CornerRadius",
		  returnType: typeof(int),
		  declaringType: typeof(BorderEntry),
		  defaultValue: 0,
		  defaultBindingMode: BindingMode.TwoWay);

		public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
			propertyName: "BorderThickness",
			returnType: typeof(Color),
			declaringType: typeof(BorderEntry),
			defaultValue: Color.AliceBlue,
			defaultBindingMode: BindingMode.TwoWay);

		/// <summary>
		/// Padding is registered on SearchEntry and defaults to a zero Thickness, so no inset
		/// unless set.
		/// </summary>
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create(
			propertyName: "Padding",
			returnType: typeof(Thickness),
			declaringType: typeof(SearchEntry),
			defaultValue: new Thickness(),
			defaultBindingMode: BindingMode.TwoWay);

		public int EntryCornerRadius
		{
			get { return (int)GetValue(CorderRadiusProperty); }
			set { SetValue(CorderRadiusProperty, value); }
		}

		public Color EntryBorderColor
		{
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}

		/// <summary>
		/// Hides any inherited Padding member; reads and writes go through PaddingProperty.
		/// </summary>
		public Thickness Padding
		{
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
		}
	}
}
