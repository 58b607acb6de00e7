using System;
using System.ComponentModel;
using System.Reflection;

namespace MediaFolderWatcher
{
    public static class EnumExtensions
    {
        /// <summary>
        /// enumVal must be a named member. A value matching no member, such as an undefined number,
        /// gives an empty GetMember result, and memInfo[0] then throws.
        /// </summary>
        public static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute
        {
            var type = enumVal.GetType();
            var memInfo = type.GetMember(enumVal.ToString());
            var attributes = memInfo[0].GetCustomAttributes(typeof(T), false);
            return (attributes.Length > 0) ? (T)attributes[0] : null;
        }

        public static string GetAttributeDescription(this Enum enumValue)
        {
            var attribute = enumValue.GetAttributeOfType<DescriptionAttribute>();
            // Members without a Description yield an empty string, not the member name.
            return attribute != null ? attribute.Description : String.Empty;
        }

        /// <summary>
        /// Inverse of GetAttributeDescription. This method converts the description
        /// (or, for members without a description, the member name) to the associated
        /// enum. Throws an InvalidOperationException if T is not an enum and returns
        /// the default value of the enum on a bad description.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="description"></param>
        /// <returns></returns>
        public static T GetValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            if (!type.IsEnum) throw new InvalidOperationException();
            // A member that has a Description is matched only by that text, never by its name.
            // When two members share a description, the first field found wins.
            foreach (var field in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T)field.GetValue(null);
                }
            }
            // No match returns default(T), the enum's zero value, which need not be a declared
            // member.
            return default;
        }
    }
}
