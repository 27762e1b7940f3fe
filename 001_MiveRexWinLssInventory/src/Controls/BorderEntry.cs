/*
 * Adds two bindable properties to Entry: an integer corner radius, default 0, and a border colour,
 * default AliceBlue. Each is read and set through a plain property wrapper.
 */
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Controls
{
	/// <summary>
	/// Entry with bindable corner radius and border colour, which the renderer draws as the
	/// field's rounded border.
	/// </summary>
	public class BorderEntry : Entry
	{
		/// <summary>
		/// Two-way by default, so a change made to the control flows back to the bound source.
		/// </summary>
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
		/// Goes through GetValue and SetValue, so bindings and styles see each change.
		/// </summary>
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
	}
}
