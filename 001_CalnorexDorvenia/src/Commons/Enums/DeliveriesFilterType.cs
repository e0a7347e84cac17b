/*
 * Two filter keys, Date and Cereal. The default value is Date.
 */
namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum DeliveriesFilterType
    {
        Date,
        Cereal
    }
}
