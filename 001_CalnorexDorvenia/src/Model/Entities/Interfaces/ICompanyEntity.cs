/*
 * Company keyed by a long CalnorexId with a nullable ParentId. It does not extend IBaseEntity, so
 * it has no UserId or company list.
 */
using System;
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface ICompanyEntity : IPuxEntity<string>
    {
        long CalnorexId { get; set; }
        long? ParentId { get; set; }
        string Name { get; set; }
        string ClientNumber { get; set; }
        bool IsActive { get; set; }
        bool ToDelete { get; set; }
        DateTime UpdatedAt { get; set; }
    }
}
