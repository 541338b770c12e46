using System;
using System.Collections.Generic;

namespace PRIDETIX.OCS.Metrics
{
    /// <summary>
    /// Class representing collected metric that are an event
    /// </summary>
    internal class MetricsEvent : MetricsBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MetricsEvent"/> class.
        /// </summary>
        /// <param name="timeStamps">Time in nano-seconds since midnight.</param>
        /// <param name="text">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="eventType">Type of the event.</param>
        /// <param name="values1">The first value/param.</param>
        /// <param name="values2">The second value/param.</param>
        /// <param name="values3">The third value/param.</param> 
        public MetricsEvent(List<long> timeStamps, String text, String description, MetricEventType eventType, List<double> values1, List<double> values2, List<double> values3)
            : base(timeStamps, MetricsType.EventData, text, description, values1)
        {
            // Values2 and Values3 run parallel to Values and TimeStamps, index by index.
            EventType = eventType;
            Values2 = values2;
            Values3 = values3;
        }

        /// <summary>
        /// Gets a value indicating the type of the event.
        /// </summary>
        public MetricEventType EventType
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the event param 2
        /// </summary>
        public List<double> Values2
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the event param 3
        /// </summary>
        public List<double> Values3
        {
            get;
            private set;
        }


        /// <summary>
        /// Returns a human readable string that represents this instance.
        /// </summary>
        /// <returns>
        /// A human readable string that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Throws if TimeStamps is empty; every instance built here has at least one stamp.
            return string.Format("Text {0}, Description {1}, EventType {2}, TimeStamps[0] {3}", Text, Description, EventType, TimeStamps[0]);
        }
    }
}
