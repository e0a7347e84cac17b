/*
 * Base for most entities here: T sets the CalnorexId type (long, string or long? in these
 * interfaces). Companies has no setter, unlike CompanyIds.
 */
using System.Collections.Generic;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IBaseEntity<T> : IPuxEntity<string>
    {
        T CalnorexId { get; set; }
        long UserId { get; set; }
        string CompanyIds { get; set; }
        IEnumerable<long> Companies { get; }
    }
}
