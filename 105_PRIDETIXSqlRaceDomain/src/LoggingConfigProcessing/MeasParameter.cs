using System.Collections.Generic;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    /// <summary>
    /// A measured parameter of a logging configuration with the channels that carry it.
    /// </summary>
    internal class MeasParameter
    {
        internal string Name { get; set; }

        internal DataType DataType { get; set; }

        internal IEnumerable<ChannelDefinition> ChannelDefinitions { get; set; } = new List<ChannelDefinition>();

        public override string ToString()
        {
            return string.Format("Name: {0}, DataType: {1}", Name, DataType);
        }
    }
}
