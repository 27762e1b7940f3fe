/*
 * Extends BorderEntry with a bindable Padding that defaults to zero Thickness and binds two-way;
 * the CLR wrapper only reads and writes PaddingProperty.
 */
using Xamarin.Forms;

namespace MiveRex.WinLssInventory.Controls
{
	public class SearchEntry : BorderEntry
	{
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create(
			propertyName: "Padding",
			returnType: typeof(Thickness),
			declaringType: typeof(SearchEntry),
			defaultValue: new Thickness(),
			defaultBindingMode: BindingMode.TwoWay);

		public Thickness Padding
		{
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
		}
	}
}
