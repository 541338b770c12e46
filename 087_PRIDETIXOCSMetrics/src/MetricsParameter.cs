using System;
using System.Collections.Generic;

namespace PRIDETIX.OCS.Metrics
{
    /// <summary>
    /// Class representing collected metric that are a parameter
    /// </summary>
    internal class MetricsParameter : MetricsBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MetricsParameter"/> class.
        /// </summary>
        /// <param name="timeStamps">Time in nano-seconds since midnight.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="groups">The groups that the parameter is associated with.</param>
        /// <param name="units">The units.</param>
        /// <param name="values">The collected values.</param> 
        public MetricsParameter(List<long> timeStamps, String name, String description, List<string> groups, String units, List<double> values)
            : base(timeStamps, MetricsType.ParameterData, name, description, values)
        {
            // Units come from the first parameter of a key; the serializer keeps them when
            // merging.
            Units = units;
            Groups = groups;
        }

        /// <summary>
        /// Gets the units in which the parameter is measured.
        /// </summary>
        public String Units
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the groups.
        /// </summary>
        public List<string> Groups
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
            // Throws if TimeStamps is empty.
            return string.Format("Text {0}, Description {1}, TimeStamps[0] {2}", Text, Description, TimeStamps[0]);
        }
    }
}
