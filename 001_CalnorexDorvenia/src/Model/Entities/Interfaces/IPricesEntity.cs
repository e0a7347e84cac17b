/*
 * Price line that can be sorted at two levels, by GroupPosition and then by Position. Variation is
 * a double, while PriceLabel is display text.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IPricesEntity : IBaseEntity<string>, IPuxEntity<string>
    {
        string Alert { get; set; }
        string GroupName { get; set; }
        int GroupPosition{ get; set; }
        int HarvestYear { get; set; }
        string FirstLabel { get; set; }
        string SecondLabel { get; set; }
        string PriceLabel { get; set; }
        double Variation { get; set; }
        int Position { get; set; }

    }
}
