using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    /// <summary>
    /// Site of a company, linked through CalnorexCompanyId.
    /// </summary>
    public interface ISiteEntity : IPuxEntity<string>
    {
        long CalnorexId { get; set; }
        long CalnorexCompanyId { get; set; }
        string Name { get; set; }
        string Address { get; set; }
        string Zip { get; set; }
        string City { get; set; }
    }
}
