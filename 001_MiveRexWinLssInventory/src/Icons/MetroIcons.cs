/*
 * Gathers one-character string constants under readable names, so callers refer to each by name
 * instead of repeating raw escape sequences.
 */
namespace MiveRex.WinLssInventory.Icons
{
	public static class MetroIcons
	{
		/// <summary>
		/// C# reads up to four hex digits after \x, so each value here is one character; hex letter
		/// case does not matter, as with e12E and e08a.
		/// </summary>
		public const string Home = "\xe172";
		public const string Newspaper = "\xe001";
		public const string Pencil = "\xe002";
		public const string Droplet = "\xe003";
		public const string Pictures = "\xe004";
		public const string Lines = "\xe105";
		public const string List = "\xe12E";
		public const string Grid = "\xe12F";
		public const string Cog = "\xe04A";
		public const string Diamond = "\xe050";
		public const string Equalizer = "\xe049";
		public const string User = "\xe03B";
		public const string Switch = "\xe13B";
		public const string Barcode = "\xe198";
		public const string Plus = "\xe083";
		public const string Plus2 = "\xe08C";
		public const string Minus = "\xe084";
		public const string Cancel = "\xe088";
		public const string Cancel2 = "\xe089";
		public const string Key = "\xe044";
		public const string Filter = "\xe147";
		public const string Floppy = "\xe170";
		public const string Checkmark = "\xe08a";
		public const string Database = "\xe02E";
		public const string Cart = "\xe015";
	}
}
