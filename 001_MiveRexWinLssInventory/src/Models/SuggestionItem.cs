/*
 * Name and GTIN pair; the constructor sets only Name, leaving GTIN null.
 */
namespace MiveRex.WinLssInventory.Models
{
    public class SuggestionItem
    {
        public string GTIN { get; set; }
        public string Name { get; set; }

        public SuggestionItem(string name)
        {
            this.Name = name;
        }
    }
}
