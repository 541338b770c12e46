namespace ZenteRix.Plugins.TelraVex.Converters
{
    using System;
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// Finds the enum value whose [Description] matches a text, ignoring case.
    /// </summary>
    internal static class DescriptionLookup
    {
        public static T Find<T>(string value, T fallback) where T : struct, Enum
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var description = field.GetCustomAttribute<DescriptionAttribute>()?.Description ?? field.Name;
                if (string.Equals(description, value, StringComparison.OrdinalIgnoreCase))
                {
                    return (T)field.GetValue(null);
                }
            }

            return fallback;
        }
    }
}
