/*
 * Card kinds with their serialized strings. CardDataTemplateSelector switches on each value, so a
 * new member needs a new case there, or its cards get no template.
 */
using System.Runtime.Serialization;

namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum CardTypeEnum
    {
        [EnumMember(Value = "infoMarche")]
        MarketInfo = 0,
        [EnumMember(Value = "contrat")]
        Contract = 1,
        [EnumMember(Value = "livraison")]
        Delivery = 2,
        [EnumMember(Value = "synthese")]
        Summary = 3,
        [EnumMember(Value = "operation")]
        Operation = 4,        
        [EnumMember(Value = "marge")]
        Marging = 5
    }
}
