namespace ZenteRix.Plugins.BitDisplay.Views.Converters
{
    using System;
    using System.Linq;
    using System.Globalization;
    using System.Windows.Data;
    using System.Collections.Generic;
    using ZenteRix.Api.Model;

    /// <summary>
    /// Converter to convert page id to Name used in the navigator.
    /// </summary>
    internal sealed class PageIdToNameConverter
        : IMultiValueConverter
    {
        /// <summary>
        /// Converts the object to another specified type.
        /// </summary>
        /// <param name="values">The values that are from various properties.</param>
        /// <param name="targetType">Target type of the property.</param>
        /// <param name="parameter">The conversion parameter.</param>
        /// <param name="culture">The culture info.</param>
        /// <returns>
        /// Returns the converted value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects values[0] to be a Guid and values[1] to be a sequence of Page. Any other
            // shape throws.
            Guid? navigationPageId = values[0] as Guid?;
            IEnumerable<Page> pages = values[1] as IEnumerable<Page>;

            if (!navigationPageId.HasValue || pages == null)
            {
                throw new InvalidOperationException("Parameters to converter are not in required format.");
            }

            // The first page whose Guid matches wins. If none matches, an empty string is shown
            // rather than an error.
            Page navigationPage = pages.FirstOrDefault(p => p.Guid == navigationPageId.Value);

            return navigationPage == null ? string.Empty : navigationPage.Title;
        }

        /// <summary>
        /// Converts back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only, so the name cannot be turned back into a page id.
            throw new NotSupportedException();
        }
    }
}
