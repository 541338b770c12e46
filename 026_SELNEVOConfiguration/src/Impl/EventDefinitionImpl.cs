/*
 * Holds one immutable event definition. The constructor validates the reference arguments and
 * snapshots the conversion-name list, and each property returns the stored value, except IdCode,
 * which falls back to the base class when no code was supplied.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace SELNEVO.Configuration.Impl
{
    internal sealed class EventDefinitionImpl : EventDefinition
    {
        private readonly int id;
        private readonly string description;
        private readonly string applicationName;
        private readonly EventPriority priority;
        private readonly ImmutableList<string> conversionNames;
        private readonly string idCode;

        /// <summary>
        /// Only description, applicationName and conversionNames are required; idCode may be left
        /// null, and id and priority are taken as given.
        /// </summary>
        internal EventDefinitionImpl(int id, string description, string applicationName, EventPriority priority, IList<string> conversionNames, string idCode = null)
        {
            // All checks run before any field is assigned, so a rejected argument leaves nothing
            // partly stored.
            if (description == null)
            {
                throw new ArgumentNullException(nameof(description));
            }
            if (applicationName == null)
            {
                throw new ArgumentNullException(nameof(applicationName));
            }
            if (conversionNames == null)
            {
                throw new ArgumentNullException(nameof(conversionNames));
            }
            this.id = id;
            this.description = description;
            this.applicationName = applicationName;
            this.priority = priority;
            // Copied into an immutable list, so later changes to the caller's list do not show
            // through ConversionNames.
            this.conversionNames = conversionNames.ToImmutableList();
            this.idCode = idCode;
        }

        public override int Id => id;

        /// <summary>
        /// A null idCode defers to whatever the base class returns for IdCode.
        /// </summary>
        public override string IdCode => idCode ?? base.IdCode;

        public override string Description => description;

        public override string ApplicationName => applicationName;

        public override EventPriority Priority => priority;

        public override IReadOnlyList<string> ConversionNames => conversionNames;
    }
}
