/*
 * Container with a nullable-long CalnorexId and only a DeleteAll flag.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IQuotationsDetailEntity : IBaseEntity<long?>, IPuxEntity<string>
    {
        bool DeleteAll { get; set; }
    }
}
