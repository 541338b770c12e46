/*
 * Presents a protobuf ErrorDefinition message as an ErrorDefinition and tags it with the
 * caller-supplied application name. Every other value is read from the message on access.
 */
using System;

using SELNEVO.Configuration;

namespace SELNEVO.FFC.Configuration
{
    internal class FastConfigErrorDefinition : ErrorDefinition
    {
        /// <summary>
        /// Not part of the message; it is stored here so that a definition can report its owning
        /// application.
        /// </summary>
        private readonly string applicationName;
        private readonly Format.Protobuf.ErrorDefinition apbErrorDefinition;

        internal FastConfigErrorDefinition(string applicationName, Format.Protobuf.ErrorDefinition apbErrorDefinition)
        {
            this.applicationName = applicationName;
            this.apbErrorDefinition = apbErrorDefinition;
        }

        public override string ApplicationName
        {
            get => this.applicationName;
        }

        public override string Name
        {
            get => this.apbErrorDefinition.Name;
        }

        public override string Group
        {
            get => this.apbErrorDefinition.Group;
        }

        public override string CurrentErrorIdentifier
        {
            get => this.apbErrorDefinition.CurrentErrorIdentifier;
        }

        public override string LoggedErrorIdentifier
        {
            get => this.apbErrorDefinition.LoggedErrorIdentifier;
        }

        public override string Description
        {
            get => this.apbErrorDefinition.Description;
        }

        public override Byte Bit
        {
            // Cast down to a byte, so in the default unchecked context a stored 260 reads as 4
            // (260 − 256).
            get => (Byte)(this.apbErrorDefinition.Bit);
        }
    }
}
