/*
 * Labelled row with an IsChild flag, a value colour and a Position. It declares UserId itself
 * because it does not extend IBaseEntity.
 */
using PageUpX.Core.Entities;

namespace Calnorex.Dorvenia.Model.Entities.Interfaces
{
    public interface IMargeEntity : IPuxEntity, IPuxEntity<long>
    {
        bool IsChild { get; set; }
        string FirstLabel { get; set; }
        string SecondLabel { get; set; }
        string ThirdLabel { get; set; }
        string ValueColor { get; set; }
        int Position { get; set; }
        long UserId { get; set; }
    }
}
