/*
 * Lists the kinds of reference data, each with a fixed number and an EnumMember text used when
 * serialized; IReferenceEntity and IReferencesEntity both carry it.
 */
using System.Runtime.Serialization;

namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum ReferenceType
    {
        [EnumMember(Value = "culture")]
        Culture = 0,
        [EnumMember(Value = "action")]
        Action = 1,
        [EnumMember(Value = "typeOffre")]
        Offre = 2,
        [EnumMember(Value = "typeProprieteOffre")]
        OffreProperty = 3,
        [EnumMember(Value = "typeProduit")]
        PhytoProduct = 4
    }
}
