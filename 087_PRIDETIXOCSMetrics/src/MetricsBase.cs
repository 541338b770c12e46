using System;
using System.Collections.Generic;
namespace PRIDETIX.OCS.Metrics
{
    /// <summary>
    /// Base class for all metrics
    /// </summary>
    internal abstract class MetricsBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MetricsBase"/> class.
        /// </summary>
        /// <param name="timeStamps">Time in nano-seconds since midnight.</param>
        /// <param name="type"></param>
        /// <param name="text">The name.</param>
        /// <param name="description">Th description.</param>
        /// <param name="values">The collected values.</param> 
        protected MetricsBase(List<long> timeStamps, MetricsType type, String text, String description, List<double> values)
        {
            // The lists are stored as given, not copied, so the serializer's merge step appends to
            // the caller's lists through these properties.
            TimeStamps = timeStamps;
            Description = description;
            Text = text;
            Type = type;
            Values = values;
        }
        #region Public methods and properties
        /// <summary>
        /// Gets a value indicating when the metric was taken.
        /// </summary>
        public List<long> TimeStamps
        {
            // Every instance built in this library holds one stamp until the serializer merges
            // stamps of the same key into one list.
            get;
            private set;
        }

        /// <summary>
        /// Gets the type of the message.
        /// </summary>
        /// <remarks>Messages of the same type will be grouped together</remarks>
        public MetricsType Type
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a text describing the metric.
        /// </summary>
        public string Text
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a description of the metric.
        /// </summary>
        public string Description
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the collected values for this metric.
        /// </summary>
        public List<double> Values
        {
            // Index i pairs with TimeStamps[i]; the deserializer requires at least as many values
            // as stamps.
            get;
            private set;
        }
        #endregion
    }
}
