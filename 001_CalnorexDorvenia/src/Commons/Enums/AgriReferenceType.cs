/*
 * Three reference kinds. Serializers that honour EnumMember exchange the lowercase strings, such
 * as "site", instead of the member names.
 */
using System.Runtime.Serialization;

namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum AgriReferenceType
    {
        [EnumMember(Value = "commune")]
        Commune = 0,
        [EnumMember(Value = "site")]
        Site = 1,
        [EnumMember(Value = "filiere")]
        Filiere = 2,
    }
}
