namespace PRIDETIX.SqlRace.Domain
{
    using System.Collections.ObjectModel;
    using System.Linq;

    using PRIDETIX.SqlRace.Domain.Collections;
    using PRIDETIX.SqlRace.Domain.Enumerators;

    /// <summary>
    /// This is a Parameter for an aggregate of channels, it is a combined collection of channel samples each channel belongs to a session in an aggregate of conditions.
    /// </summary>
    public class CombinedParameter : ParameterBase
    {
        private readonly Parameter parameter;
        private readonly AggregateParameterCollection parent;

        /// <summary>
        /// Copies the descriptive metadata from the source parameter. Id and SessionId are -1
        /// because a combined parameter does not belong to any single stored session.
        /// </summary>
        internal CombinedParameter(Parameter parameter, AggregateParameterCollection parent)
        {
            this.parameter = parameter;
            this.parent = parent;

            Id = -1;
            SessionId = -1;
            Identifier = this.parameter.Identifier;
            Name = this.parameter.Name;
            Description = this.parameter.Description;
            ConversionFunctionName = this.parameter.ConversionFunctionName;
            DataBitMask = this.parameter.DataBitMask;
            ErrorBitmask = this.parameter.ErrorBitmask;
            GroupIdentifiers = this.parameter.GroupIdentifiers;
            MaximumValue = this.parameter.MaximumValue;
            MinimumValue = this.parameter.MinimumValue;
            WarningMaximumValue = this.parameter.WarningMaximumValue;
            WarningMinimumValue = this.parameter.WarningMinimumValue;
            // Fixed to little-endian whatever the source parameter's byte order is.
            ByteOrder = ByteOrderType.LittleEndian;
        }

        /// <summary>
        /// Gets a read-only collection of channels that make up this aggregate parameter
        /// </summary>
        public ReadOnlyCollection<Channel> Channels => parent.CollateChannels(parameter.Identifier).ToList().AsReadOnly();

        public override string ToString()
        {
            return $"Identifier: {Identifier}, Name: {Name}, Description: {Description}";
        }
    }
}
