using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRixSessionApi
{
    /// <summary>
    ///     A parameter represents a measured value. A parameter can be recorded on one or more channels.
    /// </summary>
    public sealed class Parameter
    {
        private readonly string group;
        private readonly string identifier;
        private readonly string name;
        private readonly string description;
        private readonly IReadOnlyList<string> subGroups;
        private readonly ByteOrder byteOrder;
        private readonly Range physicalRange;
        private readonly Range warningRange;
        private readonly ParameterOperations operations;
        private readonly Conversion conversion;
        private readonly IReadOnlyDictionary<uint, Channel> channels;
        private readonly Channel primaryChannel;

        /// <summary>
        ///     Directly construct a parameter.
        /// </summary>
        /// <param name="group">Group</param>
        /// <param name="identifier">Identifier</param>
        /// <param name="name">Name</param>
        /// <param name="description">Description</param>
        /// <param name="subGroups">Subgroups</param>
        /// <param name="byteOrder">Byte order</param>
        /// <param name="physicalRange">Physical range</param>
        /// <param name="warningRange">Warning range</param>
        /// <param name="operations">Operations</param>
        /// <param name="conversion">Conversion</param>
        /// <param name="channels">Channels this parameter is recorded on</param>
        /// <exception cref="System.ArgumentNullException">if any of the inputs are null or empty</exception>
        /// <exception cref="System.ArgumentException">if there are no channels</exception>
        public Parameter(string group, string identifier, string name, string description,
            IEnumerable<string> subGroups, ByteOrder byteOrder, Range physicalRange, Range warningRange, ParameterOperations operations,
            Conversion conversion, IEnumerable<Channel> channels)
        {
            // When the identifier is missing the name is used as the exception's parameter name,
            // if there is one, so the message points at the offending parameter.
            if (string.IsNullOrEmpty(identifier))
            {
                if (!string.IsNullOrEmpty(name))
                    throw new ArgumentNullException(name, "Parameter identifier cannot be null or empty.");
                else
                    throw new ArgumentNullException(nameof(identifier), "identifier cannot be null or empty.");
            }
            if (string.IsNullOrEmpty(group))
            {
                // From here on the identifier is passed as the exception's parameter name so that
                // a failure names the parameter being built.
                throw new ArgumentNullException(identifier, "Parameter group name cannot be null or empty.");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(identifier, "Parameter name cannot be null or empty.");
            }
            if (description == null)
            {
                throw new ArgumentNullException(identifier, "Parameter description cannot be null, but can be empty.");
            }
            if (subGroups == null)
            {
                throw new ArgumentNullException(identifier, "Parameter subGroups cannot be null, but can be empty.");
            }
            if (physicalRange == null)
            {
                throw new ArgumentNullException(identifier, "Parameter physicalRange cannot be null.");
            }
            if (warningRange == null)
            {
                throw new ArgumentNullException(identifier, "Parameter warningRange cannot be null.");
            }
            if (operations == null)
            {
                throw new ArgumentNullException(identifier,
                    "Parameter operations cannot be null, but can be ParameterOperations.None.");
            }
            if (conversion == null)
            {
                throw new ArgumentNullException(identifier, "Parameter conversion cannot be null.");
            }
            if (channels == null)
            {
                throw new ArgumentNullException(identifier, "Parameter channels cannot be null.");
            }

            this.group = group;
            this.identifier = identifier;
            this.name = name;
            this.description = description;
            // The subgroups are copied into a new list so later changes to the caller's sequence
            // do not show through SubGroups.
            this.subGroups = new List<string>(subGroups).AsReadOnly();
            this.byteOrder = byteOrder;
            this.physicalRange = physicalRange;
            this.warningRange = warningRange;
            this.operations = operations;
            this.conversion = conversion;
            // Channels are keyed by Id; ToDictionary throws if two channels share an Id, so
            // duplicate channel ids are rejected here.
            this.channels = channels.ToDictionary(c => c.Id);
            // An empty channel set is checked only after the dictionary is built, because the
            // count is not known before enumerating the sequence.
            if (this.channels.Count < 1)
                throw new ArgumentException("channels cannot be empty", identifier);
            // The primary channel is always the one with the lowest Id, whatever order the
            // channels were supplied in.
            primaryChannel = this.channels[this.channels.Keys.Min()];
        }


        /// <summary>
        ///     Group identifier for this parameter
        /// </summary>
        public string Group
        {
            get { return group; }
        }

        /// <summary>
        ///     Identifier for this parameter
        /// </summary>
        public string Identifier
        {
            get { return identifier; }
        }

        /// <summary>
        ///     Name of this parameter
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        ///     Description of this parameter
        /// </summary>
        public string Description => description;

        /// <summary>
        ///     Subgroups within this parameter
        /// </summary>
        public IReadOnlyList<string> SubGroups
        {
            get { return subGroups; }
        }

        /// <summary>
        ///     Byte order of this parameter
        /// </summary>
        public ByteOrder ByteOrder
        {
            get { return byteOrder; }
        }

        /// <summary>
        ///     Physical range of this parameter (i.e. min/max values that should be recorded for this parameter)
        /// </summary>
        public Range PhysicalRange
        {
            get { return physicalRange; }
        }

        /// <summary>
        ///     Warning range of this parameter (i.e. min/max values for warning alerts)
        /// </summary>
        public Range WarningRange
        {
            get { return warningRange; }
        }

        /// <summary>
        ///     Operations that must be performed on this parameter's raw data
        /// </summary>
        public ParameterOperations Operations
        {
            get { return operations; }
        }

        /// <summary>
        ///     Conversion to use to transform the raw data into usable data
        /// </summary>
        public Conversion Conversion
        {
            get { return conversion; }
        }

        /// <summary>
        ///     The channels this parameter is recorded on
        /// </summary>
        public IReadOnlyDictionary<uint, Channel> Channels
        {
            get { return channels; }
        }

        /// <summary>
        ///     The primary channel for this parameter
        /// </summary>
        public Channel PrimaryChannel => primaryChannel;

        /// <summary>
        ///     Units for this parameter's converted data
        /// </summary>
        public string Units
        {
            get { return conversion.Units; }
        }

        /// <summary>
        ///     Format of this parameter's converted data
        /// </summary>
        public string Format
        {
            get { return conversion.Format; }
        }

        private bool Equals(Parameter other)
        {
            // Subgroups must match in order, while channels are compared as a set by the count
            // check plus the intersection below.
            if (string.Equals(group, other.group) && string.Equals(identifier, other.identifier) &&
                string.Equals(name, other.name) && string.Equals(description, other.description) && byteOrder.Equals(other.byteOrder) &&
                physicalRange.Equals(other.physicalRange) && warningRange.Equals(other.warningRange) && operations.Equals(other.operations) &&
                conversion.Equals(other.conversion) && subGroups.SequenceEqual(other.subGroups) &&
                channels.Count == other.Channels.Count)
            {
                // Intersect yields distinct values, so this holds only when every channel of this
                // parameter appears among the other's channels.
                return channels.Values.Intersect(other.channels.Values).Count() == channels.Count;
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is Parameter && Equals((Parameter) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = group.GetHashCode();
                hashCode = (hashCode*397) ^ identifier.GetHashCode();
                hashCode = (hashCode*397) ^ name.GetHashCode();
                hashCode = (hashCode*397) ^ description.GetHashCode();
                hashCode = (hashCode*397) ^ byteOrder.GetHashCode();
                hashCode = (hashCode*397) ^ physicalRange.GetHashCode();
                hashCode = (hashCode*397) ^ warningRange.GetHashCode();
                hashCode = (hashCode*397) ^ operations.GetHashCode();
                hashCode = (hashCode*397) ^ conversion.GetHashCode();
                // Subgroups and channels are XOR-folded without a multiplier, so their hash does
                // not depend on order, matching the set-style channel equality.
                hashCode = subGroups.Aggregate(hashCode, (aggr, sg) => aggr ^ sg.GetHashCode());
                hashCode = channels.Values.Aggregate(hashCode, (aggr, ch) => aggr ^ ch.GetHashCode());
                return hashCode;
            }
        }

        public static bool operator ==(Parameter left, Parameter right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Parameter left, Parameter right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            string subGroupsCsv = string.Join(", ", subGroups);
            // Joining the dictionary formats each entry as a key/value pair, not just the channel.
            string channelCsv = string.Join("; ", channels);
            return string.Format(
                "Group: {0}, Identifier: {1}, Name: {2}, Description: {3}, SubGroups: [{4}], ByteOrder: {5}, PhysicalRange: {{{6}}}, WarningRange: {{{7}}}, Operations: {{{8}}}, Conversion: {{{9}}}, Channels: [{10}]",
                group, identifier, name, description, subGroupsCsv, byteOrder, physicalRange, warningRange, operations, conversion,
                channelCsv);
        }
    }
}
