/*
 * Document kinds with the exact strings used when serialized through EnumMember. Image and Pdf
 * keep their capitals while the rest are lowercase; for example, Delivery is "livraison" and CGV
 * is "cgv".
 */
using System.Runtime.Serialization;

namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum DocumentTypeEnum
    {
        [EnumMember(Value = "Image")]
        Image = 0,
        [EnumMember(Value = "Pdf")]
        Pdf = 1,
        [EnumMember(Value = "contrat")]
        Contrat = 2,
        [EnumMember(Value = "previsualisation")]
        Previsualisation = 3,
        [EnumMember(Value = "cgv")]
        CGV = 4,
        [EnumMember(Value = "operation")]
        Operation = 5,
        [EnumMember(Value = "livraison")]
        Delivery = 6

    }
}
