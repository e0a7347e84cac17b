/*
 * Contact attached to one company through CompanyId. Phone, mobile and mail are plain strings, and
 * the type enforces no format on them.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IContactEntity : IPuxEntity<string>
    {
        long CalnorexId { get; set; }
        long CompanyId { get; set; }
        string Description { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string Phone { get; set; }
        string Mobile { get; set; }
        string Mail { get; set; }
    }
}
