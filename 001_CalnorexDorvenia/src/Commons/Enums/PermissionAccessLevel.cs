/*
 * Serialized as the digit strings "0" to "2", which match each member's implicit integer value.
 */
using System.Runtime.Serialization;

namespace Calnorex.Dorvenia.Commons.Enums
{
    public enum PermissionAccessLevel
    {
        [EnumMember(Value = "0")]
        Inaccessible,
        [EnumMember(Value = "1")]
        Read,
        [EnumMember(Value = "2")]
        Write
    }
}
