// Stand-in for FontAwesome.Solid.Icon: each value is the icon's code point in the Font Awesome font (private-use area).
namespace FontAwesome.Solid
{
    public enum Icon
    {
        Filter = 0xF0B0,
        Users = 0xF0C0,
        Truck = 0xF0D1,
        Atom = 0xF5D2
    }
}
