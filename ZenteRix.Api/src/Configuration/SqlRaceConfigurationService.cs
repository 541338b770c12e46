using System;
using System.Globalization;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// <see cref="ISqlRaceConfigurationService"/> over the program's settings: SQL Race's application settings and
    /// its RDA (recorded data access) settings, each under its own sub-category of the SQL Race category.
    /// </summary>
    public sealed class SqlRaceConfigurationService : ISqlRaceConfigurationService
    {
        private const string Category = "SQL Race";
        private const string ApplicationSubCategory = "Application";
        private const string RdaSubCategory = "RDA";

        private readonly IConfigurationService configurationService;

        public SqlRaceConfigurationService(IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
        }

        public bool TryGetApplicationSetting<T>(string name, out T value) => TryGet(ApplicationSubCategory, name, out value);

        public void CreateOrUpdateApplicationSetting<T>(string name, T value) => configurationService.WriteValue(Category, ApplicationSubCategory, name, value, true);

        public bool TryGetRDASetting<T>(string name, out T value) => TryGet(RdaSubCategory, name, out value);

        public void CreateOrUpdateRDASetting<T>(string name, T value) => configurationService.WriteValue(Category, RdaSubCategory, name, value, true);

        /// <summary>
        /// Returns false, with value left at default(T), when the setting is absent or its text
        /// cannot convert.
        /// </summary>
        private bool TryGet<T>(string subCategory, string name, out T value)
        {
            value = default;
            if (!configurationService.TryGetStringValue(Category, subCategory, name, out var text))
            {
                return false;
            }

            try
            {
                // The invariant culture makes "1.5" read the same on every machine. Text out of
                // range fails the conversion: for example, "300" as byte overflows and returns
                // false.
                value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return false;
            }
        }
    }
}
