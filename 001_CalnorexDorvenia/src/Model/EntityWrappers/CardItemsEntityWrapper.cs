/*
 * Copies three text fields and a position from a card item into a plain object with no change
 * notifications. IsLastItem comes from the caller, and CardEntityWrapper sets it for the
 * highest-positioned item.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;

namespace Calnorex.Dorvenia.Model.EntityWrappers
{
    public class CardItemsEntityWrapper
    {
        public CardItemsEntityWrapper(ICardItemEntity item, bool isLastItem = false)
        {
            FirstProperty = item.FirstProperty;
            SecondProperty = item.SecondProperty;
            ThirdProperty = item.ThirdProperty;
            Position = item.Position;
            IsLastItem = isLastItem;
        }

        public string FirstProperty { get; set; }

        public string SecondProperty { get; set; }

        public string ThirdProperty { get; set; }

        public int Position { get; set; }

        public bool IsLastItem { get; set; }
    }
}
