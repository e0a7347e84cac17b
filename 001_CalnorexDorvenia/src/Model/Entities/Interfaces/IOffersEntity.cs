/*
 * Offers container with a nullable-long CalnorexId and two flags, DeleteAll and
 * IsDirectionVisible.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IOffersEntity : IBaseEntity<long?>, IPuxEntity<string>
    {
        bool DeleteAll { get; set; }
        bool IsDirectionVisible { get; set; }
    }
}
