/*
 * Carries a validation failure from the configuration builder, along with the kind of item that
 * failed and a text that names that item, such as 'Name=Engine'. Message and ToString both add
 * that identity, so the failing item appears in logs without reading the properties.
 */
using System;

namespace SELNEVO.Configuration.Builder
{
    public class ConfigurationValidationException : Exception
    {
        public ConfigurationValidationException(string message, Type configurationType, string configurationIdentity) : base(message)
        {
            this.configurationType = configurationType;
            this.configurationIdentity = configurationIdentity;
        }

        private readonly Type configurationType;
        public virtual Type ConfigurationType
        {
            get
            {
                return configurationType;
            }
        }

        private readonly string configurationIdentity;
        public virtual string ConfigurationIdentity
        {
            get
            {
                return configurationIdentity;
            }
        }

        public override string Message
        {
            get
            {
                // A failure built with 'Application appears more than once' and 'Name=Engine'
                // reports 'Application appears more than once (Name=Engine)'.
                return base.Message + " (" + configurationIdentity + ")";
            }
        }

        public override string ToString()
        {
            // Appends a second line holding the item type and identity after the usual exception
            // text.
            return string.Format("{0}\n  {1}: {2}: {3}",
                base.ToString(),
                this.ConfigurationType,
                "ConfigurationIdentity",
                this.ConfigurationIdentity
            );
        }
    }
}
