/*
 * Groups a text, its index and a width, all set by the constructor and still writable afterwards.
 */
namespace Calnorex.Dorvenia.Model.CustomObjects
{
    public class DeliveryQualityItem
    {
        public DeliveryQualityItem(string text, int index, double width)
        {
            Text = text;
            Index = index;
            Width = width;
        }

        public string Text { get; set; }
        public int Index { get; set; }
        public double Width { get; set; }
    }
}
