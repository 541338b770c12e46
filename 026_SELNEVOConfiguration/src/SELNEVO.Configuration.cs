/*
 * Defines the payload raised when a configuration changes. An abstract summary reports the changed
 * application names plus flags for parameters, conversions, error definitions and event
 * definitions. Event args bundle the configurable source, the configuration and that summary.
 */
namespace SELNEVO.Configuration
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Holds no state; subclasses supply every value.
    /// </summary>
    public abstract class ConfigurationChanges
    {
        
        public abstract IReadOnlyCollection<string> Applications { get; }
        public abstract bool Parameters { get; }
        public abstract bool Conversions { get; }
        public abstract bool ErrorDefinitions { get; }
        public abstract bool EventDefinitions { get; }
    }


    public class ConfigurationEventArgs : EventArgs
    {
        public ConfigurationEventArgs(IDynamicConfigurable source, Configuration configuration, ConfigurationChanges changes)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            Source = source;
            Configuration = configuration;
            // Only source and configuration are null-checked, so handlers may see a null Changes.
            Changes = changes;
        }


        public IDynamicConfigurable Source { get; }
        public Configuration Configuration { get; }
        public ConfigurationChanges Changes { get; }
    }
}
