using System;
using System.ComponentModel;
using System.Reflection;

namespace ZenteRix.Api.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the value's [Description], else its name.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
        }
    }
}
