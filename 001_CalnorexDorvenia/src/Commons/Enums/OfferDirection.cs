/*
 * Buy and Sell serialize through EnumMember as "Achat" and "Vente".
 */
using System.Runtime.Serialization;

namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum OfferDirection
    {
        [EnumMember(Value = "Achat")]
        Buy = 0,
        [EnumMember(Value = "Vente")]
        Sell = 1
    }    
}
