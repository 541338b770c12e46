using System;
using System.Globalization;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// A named value of a model item.
    /// </summary>
    public sealed class ModelProperty
    {
        public ModelProperty(string propertyName, object currentValue)
        {
            PropertyName = propertyName;
            CurrentValueByType = currentValue;
        }

        public string PropertyName { get; }

        /// <summary>
        /// The value as text (invariant culture); null when there is no value.
        /// </summary>
        public string CurrentValue => Convert.ToString(CurrentValueByType, CultureInfo.InvariantCulture);

        /// <summary>
        /// The value as it is stored.
        /// </summary>
        public object CurrentValueByType { get; }
    }
}
