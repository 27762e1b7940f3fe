/*
 * Holds one piece of text, which is null until set.
 */
namespace MiveRex.WinLssInventory.Models
{
    public class Input
    {
        public string Text { get; set; }

        public Input()
        {
        }
    }
}
