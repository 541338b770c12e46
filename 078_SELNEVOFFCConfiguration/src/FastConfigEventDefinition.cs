/*
 * Presents a protobuf EventDefinition message as an EventDefinition, tagged with the
 * caller-supplied application name. Id, IdCode, Description, Priority and ConversionNames are read
 * from the message on access.
 */
using System;
using System.Collections.Generic;

using SELNEVO.Configuration;

namespace SELNEVO.FFC.Configuration
{
    internal class FastConfigEventDefinition : EventDefinition
    {
        private readonly string applicationName;
        private readonly Format.Protobuf.EventDefinition apbEventDefinition;

        internal FastConfigEventDefinition(string applicationName, Format.Protobuf.EventDefinition apbEventDefinition)
        {
            this.applicationName = applicationName;
            this.apbEventDefinition = apbEventDefinition;
        }

        public override string ApplicationName
        {
            get => this.applicationName;
        }

        public override int Id
        {
            get => this.apbEventDefinition.Id;
        }

        public override string IdCode
        {
            get => this.apbEventDefinition.IdCode;
        }

        public override string Description
        {
            get => this.apbEventDefinition.Description;
        }

        public override EventPriority Priority
        {
            // Numeric enum cast: an undefined priority number passes through unchanged.
            get => (EventPriority)(this.apbEventDefinition.Priority);
        }

        public override IReadOnlyList<String> ConversionNames
        {
            // Returns the message's own repeated field instead of a copy, so it always reflects
            // the message's current contents.
            get => this.apbEventDefinition.ConversionNames;
        }
    }
}
