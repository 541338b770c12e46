using System;
using System.Collections.Generic;

namespace ZenteRixSessionApi
{
    /// <summary>
    ///     Parameter builder that defines common parameter initialization while serving as a base class for
    ///     parameter type specific builders.
    /// </summary>
    /// <typeparam name="B">Type of builder instance being subclasses of this class</typeparam>
    public abstract class ParameterBuilder<B> : IChannelBuilder where B : ParameterBuilder<B>
    {
        /// <summary>
        /// Fields are protected internal so typed builders and BuiltParameter can read the
        /// accumulated settings when building.
        /// </summary>
        protected internal readonly ISessionBuilder sessionBuilder;
        protected internal readonly string group;
        protected internal readonly string name;

        protected internal string identifier;
        /// <summary>
        /// Description and units default to empty because Parameter and the conversions reject null
        /// but accept empty.
        /// </summary>
        protected internal string description = "";
        protected internal string units = "";
        /// <summary>
        /// Format and physical range start null; each typed builder supplies its own defaults
        /// through GetFormat and GetPhysicalRange.
        /// </summary>
        protected internal string format;
        protected internal Range physicalRange;
        protected internal Range warningRange;
        protected internal List<string> subGroups = new List<string>();
        protected internal ByteOrder byteOrder = ZenteRixSessionApi.ByteOrder.LittleEndian;
        protected internal ParameterOperations operations = ParameterOperations.None;

        protected ParameterBuilder(ISessionBuilder sessionBuilder, string group, string name)
        {
            if (sessionBuilder == null)
            {
                throw new ArgumentNullException("sessionBuilder");
            }
            if (string.IsNullOrEmpty(group))
            {
                throw new ArgumentNullException("group", "group cannot be null or empty");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name", "name cannot be null or empty");
            }

            this.sessionBuilder = sessionBuilder;
            this.group = group;
            this.name = name;
        }

        internal uint TakeChannelNumber()
        {
            // Post-increment hands out the current number and advances the shared counter, so
            // every call on any builder of the same session gets a new number.
            return sessionBuilder.NextChannelNumber++;
        }

        /// <summary>
        ///     Identifier for the parameter
        /// </summary>
        /// <param name="identifier">Parameter identifier</param>
        /// <returns>This parameter builder</returns>
        public virtual B Identifier(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException("identifier", "identifier cannot be null or empty");
            }
            this.identifier = identifier;
            // Casting to B returns the concrete builder type so chained calls keep access to
            // subtype methods such as Coefficients.
            return (B) this;
        }

        /// <summary>
        ///     Description for the parameter
        /// </summary>
        /// <param name="description">Parameter description</param>
        /// <returns>This parameter builder</returns>
        public virtual B Description(string description)
        {
            if (description == null)
            {
                throw new ArgumentNullException("description", "description cannot be null");
            }
            this.description = description;
            return (B) this;
        }

        /// <summary>
        ///     Units for the parameter.  Used by parameter conversions that support units (default empty).
        /// </summary>
        /// <param name="units">Conversion units</param>
        /// <returns>This parameter builder</returns>
        public virtual B Units(string units)
        {
            if (units == null)
            {
                throw new ArgumentNullException("units", "units cannot be null, but can be empty");
            }
            this.units = units;
            return (B) this;
        }

        /// <summary>
        ///     Format for the parameter's conversion.
        /// </summary>
        /// <param name="format">Format specification string</param>
        /// <returns>This parameter builder</returns>
        public virtual B Format(string format)
        {
            if (format == null)
            {
                throw new ArgumentNullException("format", "format cannot be null, but can be empty");
            }
            this.format = format;
            return (B) this;
        }

        /// <summary>
        ///     List of subgroups the parameter belongs to (default none)
        /// </summary>
        /// <param name="subGroups">List of subgroup identifiers</param>
        /// <returns>This parameter builder</returns>
        public virtual B SubGroups(List<string> subGroups)
        {
            if (subGroups == null)
            {
                throw new ArgumentNullException("subGroups", "subGroups cannot be null, but can be empty");
            }
            // Copy the data - avoid subclasses manipulating the backing store.
            List<string> newGroups = new List<string>(subGroups.Count);
            foreach (string grp in subGroups)
            {
                // A null entry is rejected here, before any copy is stored, so a failed call
                // leaves the previous subgroups in place.
                if (grp == null)
                {
                    throw new ArgumentNullException("subGroups", "subGroups cannot contain nulls");
                }
                newGroups.Add(grp);
            }
            this.subGroups = newGroups;
            return (B) this;
        }

        /// <summary>
        ///     Byte order for the parameter's raw data
        /// </summary>
        /// <param name="byteOrder">Parameter byte order</param>
        /// <returns>This parameter builder</returns>
        public virtual B ByteOrder(ByteOrder byteOrder)
        {
            this.byteOrder = byteOrder;
            return (B) this;
        }

        /// <summary>
        ///     Physical range for the parameter
        /// </summary>
        /// <param name="range">Parameter physical range</param>
        /// <returns>This parameter builder</returns>
        public virtual B PhysicalRange(Range range)
        {
            if (range == null)
            {
                throw new ArgumentNullException("range");
            }
            physicalRange = range;
            return (B) this;
        }

        /// <summary>
        ///     Physical range for the parameter
        /// </summary>
        /// <param name="lower">Lower end of the range</param>
        /// <param name="upper">Upper end of the range</param>
        /// <returns>This parameter builder</returns>
        public virtual B PhysicalRange(double lower, double upper)
        {
            physicalRange = new Range(lower, upper);
            return (B) this;
        }

        /// <summary>
        ///     Warning range for the parameter
        /// </summary>
        /// <param name="range">Warning range</param>
        /// <returns>This parameter builder</returns>
        public virtual B WarningRange(Range range)
        {
            if (range == null)
            {
                throw new ArgumentNullException("range");
            }

            warningRange = range;
            return (B) this;
        }

        /// <summary>
        ///     Warning range for the parameter
        /// </summary>
        /// <param name="lower">Warning range lower end</param>
        /// <param name="upper">Warning range upper end</param>
        /// <returns>This parameter builder</returns>
        public virtual B WarningRange(double lower, double upper)
        {
            warningRange = new Range(lower, upper);
            return (B) this;
        }

        /// <summary>
        ///     Operations to perform on the parameter's raw data prior to conversion (default no operations)
        /// </summary>
        /// <param name="operations">Operations to be performed on the raw data</param>
        /// <returns>This parameter builder</returns>
        public virtual B Operations(ParameterOperations operations)
        {
            // ParameterOperations is a class, so null is possible; ParameterOperations.None is the
            // way to ask for no operations.
            if (operations == null)
            {
                throw new ArgumentNullException("operations");
            }
            this.operations = operations;
            return (B) this;
        }

        /// <summary>
        ///     Build the parameter and add it to the session builder on a new periodic channel with the given frequency
        /// </summary>
        /// <param name="frequency">Channel frequency</param>
        /// <param name="dataType">Parameter data type (default {@link ZenteRixSessionApi.DataType.FloatingPoint32Bit})</param>
        /// <returns>The built parameter</returns>
        public IBuiltParameter OnPeriodicChannel(Frequency frequency,
            DataType dataType = DataType.FloatingPoint32Bit)
        {
            // Both channel methods hand this builder to a BuiltParameter, which does the building
            // and adds the result to the session.
            return new BuiltParameter<B>((B) this).OnPeriodicChannel(frequency, dataType);
        }

        /// <summary>
        ///     Build the parameter and add it to the sesions on the given channel
        /// </summary>
        /// <param name="channel">Channel the parameter appears on</param>
        /// <returns>The built parameter</returns>
        public IBuiltParameter OnChannel(Channel channel)
        {
            return new BuiltParameter<B>((B) this).OnChannel(channel);
        }

        /// <summary>
        ///     Default or user-provided format for the parameter
        /// </summary>
        protected abstract string GetFormat();

        /// <summary>
        ///     Default or explicit physical range of the parameter
        /// </summary>
        protected abstract Range GetPhysicalRange();

        /// <summary>
        ///     Default or explicit identifier for the parameter
        /// </summary>
        protected virtual string GetIdentifier()
        {
            // Without an explicit identifier the default is name, a colon, then group; for name
            // "Speed" and group "Car" this gives "Speed:Car".
            return identifier ?? (name + ":" + group);
        }

        protected internal abstract Parameter BuildParameter(ICollection<Channel> collection);

        /// <summary>
        ///     Either the explicit warning range, or the default warning range if none is provided
        /// </summary>
        protected virtual Range GetWarningRange()
        {
            // Without an explicit warning range the warning range is the physical range.
            return warningRange ?? GetPhysicalRange();
        }
    }
}
