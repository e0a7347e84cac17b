using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace Calnorex.Dorvenia.Helpers
{
    /// <summary>
    /// Conversions between enum values and the <see cref="EnumMemberAttribute"/> strings the
    /// server uses for them.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// The EnumMember string of <paramref name="value"/> (its name when it has none), as the
        /// server expects it in a route.
        /// </summary>
        public static string GetEnumMemberAttrValue(this Type enumType, object value)
        {
            var name = Enum.GetName(enumType, value);
            if (name == null)
                return value?.ToString();

            return enumType.GetField(name).GetCustomAttribute<EnumMemberAttribute>()?.Value ?? name;
        }

        /// <summary>
        /// The name of the member of <paramref name="enumType"/> whose EnumMember string is
        /// <paramref name="attributeValue"/>, ready for Enum.TryParse; null when none has it.
        /// </summary>
        public static string GetEnumValueFromAttribute(Type enumType, string attributeValue)
        {
            return enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => string.Equals(f.GetCustomAttribute<EnumMemberAttribute>()?.Value, attributeValue, StringComparison.OrdinalIgnoreCase))
                ?.Name;
        }
    }
}
