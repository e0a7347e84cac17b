/*
 * Three label strings for a card, keyed by a long CardId rather than the string CardId that
 * ICardItemEntity uses.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface ICardLabelsEntity : IPuxEntity, IPuxEntity<long>
    {
        string FirstLabel { get; set; }
        string SecondLabel { get; set; }
        string ThirdLabel { get; set; }
        long CardId { get; set; }
    }
}
