/*
 * Holds one immutable error definition: six required strings plus a byte, each returned unchanged
 * by its matching property. Nothing is computed or validated beyond the null checks in the
 * constructor.
 */
using System;

namespace SELNEVO.Configuration.Impl
{
    internal sealed class ErrorDefinitionImpl : ErrorDefinition
    {
        private readonly string name;
        private readonly string description;
        private readonly string group;
        private readonly string applicationName;
        private readonly string currentErrorIdentifier;
        private readonly string loggedErrorIdentifier;
        /// <summary>
        /// Stored as given; any byte value from 0 to 255 is accepted, and nothing here checks it
        /// against a range.
        /// </summary>
        private readonly byte bit;

        /// <summary>
        /// Each of the six strings throws ArgumentNullException when null, checked in parameter
        /// order, so the first null argument named in the exception is the earliest one in the
        /// list. Empty strings pass. Because every field is readonly and assigned only here, an
        /// instance never changes after construction.
        /// </summary>
        internal ErrorDefinitionImpl(string name, string description, string group, string applicationName, string currentErrorIdentifier, string loggedErrorIdentifier, byte bit)
        {
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.description = description ?? throw new ArgumentNullException(nameof(description));
            this.group = group ?? throw new ArgumentNullException(nameof(group));
            this.applicationName = applicationName ?? throw new ArgumentNullException(nameof(applicationName));
            this.currentErrorIdentifier = currentErrorIdentifier ?? throw new ArgumentNullException(nameof(currentErrorIdentifier));
            this.loggedErrorIdentifier = loggedErrorIdentifier ?? throw new ArgumentNullException(nameof(loggedErrorIdentifier));
            this.bit = bit;
        }

        public override string Name => name;

        public override string Description => description;

        public override string Group => group;

        public override string ApplicationName => applicationName;

        public override string CurrentErrorIdentifier => currentErrorIdentifier;

        public override string LoggedErrorIdentifier => loggedErrorIdentifier;

        public override byte Bit => bit;
    }
}
