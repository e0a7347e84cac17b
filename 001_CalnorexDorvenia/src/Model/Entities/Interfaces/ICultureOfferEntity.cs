/*
 * Culture offer keyed by a long CalnorexId. It refers to its offer by the string OfferId and is
 * ordered by Position, with a non-nullable harvest year.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface ICultureOfferEntity : IBaseEntity<long>, IPuxEntity<string>
    {
        string OfferId { get; set; }
        string Direction { get; set; }
        int HarvestYear { get; set; }
        int Position { get; set; }
        string Title { get; set; }
        string Description { get; set; }
        bool ToDelete { get; set; }
        string OfferMessage { get; set; }
    }
}
