using System;

namespace SELNEVO.Configuration.Builder
{
    /// <summary>
    /// Allows for configuration error definition attributes.
    /// </summary>
    public sealed class ErrorDefinitionBuilder
    {
        // The unique name of this Error Definition.
        private string name;

        // A human readable description for this Error Definition.
        private string description;

        // A human readable group for error(s).
        private string group;

        // The identifier used in telemetry for this Error Definition.
        private string currentErrorIdentifier;

        // The identifier used to log this Error Definition.
        private string loggedErrorIdentifier;

        // The bit this Error Definition refers to in telemetry.
        private byte bit;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorDefinitionBuilder"/> class.
        /// </summary>
        /// <param name="name">
        /// The unique name of this Error Definition.
        /// </param>
        /// <param name="description">
        /// A human readable description for this Error Definition.
        /// </param>
        /// <param name="group">
        /// A human readable group for this Error Definition.
        /// </param>
        /// <param name="currentErrorIdentifier">
        /// The identifier used in telemetry for this Error Definition.
        /// </param>
        /// <param name="loggedErrorIdentifier">
        /// The identifier used in the log for this Error Definition.
        /// </param>
        /// <param name="bit">
        /// The bit this Error Definition refers to in telemetry.
        /// </param>
        public ErrorDefinitionBuilder(string name, string description, string group, string currentErrorIdentifier, string loggedErrorIdentifier, byte bit)
        {
            // Name and group must be non-empty, while description may be empty and only null is
            // rejected.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (description == null)
            {
                // This throws ArgumentException, not ArgumentNullException, for a null
                // description, unlike the Description setter, which throws ArgumentNullException.
                throw new ArgumentException(nameof(description));
            }
            if (string.IsNullOrEmpty(group))
            {
                throw new ArgumentNullException(nameof(group));
            }

            this.name = name;
            this.description = description;
            this.group = group;
            // The two identifiers are not checked here, so a null passed in is stored, even though
            // their setters reject null.
            this.currentErrorIdentifier = currentErrorIdentifier;
            this.loggedErrorIdentifier = loggedErrorIdentifier;
            // Any byte value 0-255 is accepted; no range check ties it to the width of a telemetry
            // field.
            this.bit = bit;
        }

        /// <summary>
        /// The unique name of this Error Definition.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                // Same rule as the constructor: null or empty throws.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(Name));
                }
                name = value;
            }
        }

        /// <summary>
        /// A human readable description for this Error Definition.
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(Description));
                }
                description = value;
            }
        }

        /// <summary>
        /// A human readable group name for this Error Definition.
        /// </summary>
        public string Group
        {
            get => group;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(Group));
                }
                group = value;
            }
        }

        /// <summary>
        /// The identifier used in telemetry for this Error Definition.
        /// </summary>
        public string CurrentErrorIdentifier
        {
            get => currentErrorIdentifier;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(CurrentErrorIdentifier));
                }
                currentErrorIdentifier = value;
            }
        }

        /// <summary>
        /// The identifier used in the log for this Error Definition.
        /// </summary>
        public string LoggedErrorIdentifier
        {
            get => loggedErrorIdentifier;
            set
            {
                if (value == null)
                {
                    // The exception reports the parameter name as the field name
                    // "loggedErrorIdentifier" rather than the property name.
                    throw new ArgumentNullException(nameof(loggedErrorIdentifier));
                }
                loggedErrorIdentifier = value;
            }
        }

        /// <summary>
        /// The bit this Error Definition refers to in telemetry.
        /// </summary>
        public byte Bit
        {
            get => bit;
            // No range check; any byte value is stored.
            set => bit = value;
        }
    }
}
