/*
 * Stores one line of a card, made of three text values at a position, keyed under its card.
 */
using Calnorex.Dorvenia.Model.Entities.Interfaces;
using Xamarin.Essentials;

namespace Calnorex.Dorvenia.Model.Entities
{
    public class CardItemEntity : BaseEntity<string>, ICardItemEntity
    {
        #region CTOR

        public CardItemEntity()
        {
        }

        /// <summary>
        /// The base receives "{cardId}_{position}" as CalnorexId. Card "40" at position 2 gives
        /// CalnorexId "40_2" and, for user 12 and companies "3-5", Id "12_3-5_40_2"; a repeated
        /// position yields the same key.
        /// </summary>
        public CardItemEntity(string firstProperty, string secondProperty, string thirdProperty, int position, string cardId) : base($"{cardId}_{position}")
        {
            FirstProperty = firstProperty;
            SecondProperty = secondProperty;
            ThirdProperty = thirdProperty;
            Position = position;
            CardId = cardId;
        }

        public CardItemEntity(string cardId, ICardItemEntity entity) : this(entity.FirstProperty, entity.SecondProperty, entity.ThirdProperty, entity.Position, cardId)
        {

        }
        public string CardId { get; set; }
        public string FirstProperty { get; set; }
        public string SecondProperty { get; set; }
        public string ThirdProperty { get; set; }
        public int Position { get; set; }
        #endregion
    }
}
