using System;
using System.ComponentModel;

namespace Pelnolia.VPSystem.VPTypes.Extension
{
    /// <summary>
    /// Display texts of enumeration values.
    /// </summary>
    public static class VPEnumExtension
    {
        /// <summary>
        /// Returns the text of the value's <see cref="DescriptionAttribute"/>, or the value's name
        /// when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            string name = value.ToString();
            var field = value.GetType().GetField(name);
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));

            return attribute?.Description ?? name;
        }
    }
}
