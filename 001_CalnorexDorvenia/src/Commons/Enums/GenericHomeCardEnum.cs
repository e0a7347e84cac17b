/*
 * Home card kinds whose serialized strings are lowercase words such as "offres". The exception is
 * Prices, which maps to "feuillePrix".
 */
using System.Runtime.Serialization;

namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum GenericHomeCardEnum
    {
        [EnumMember(Value = "offres")]
        Offers = 0,
        [EnumMember(Value = "livraisons")]
        Deliveries = 1,
        [EnumMember(Value = "contrats")]
        Contracts = 2,
        [EnumMember(Value = "feuillePrix")]
        Prices = 3,
    }
}
