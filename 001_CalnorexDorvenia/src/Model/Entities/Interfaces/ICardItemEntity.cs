/*
 * Card item with three property strings, ordered by Position and tied to a card through the string
 * CardId.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface ICardItemEntity : IBaseEntity<string>, IPuxEntity<string>
    {
        string CardId { get; set; }
        string FirstProperty { get; set; }
        string SecondProperty { get; set; }
        string ThirdProperty { get; set; }
        int Position { get; set; }
    }
}
