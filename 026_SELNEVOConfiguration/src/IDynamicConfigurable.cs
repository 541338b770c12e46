using System;

namespace SELNEVO.Configuration
{
    /// <summary>
    /// Interface for classes to indicated they can be dynamically configured.
    /// </summary>
    public interface IDynamicConfigurable : IConfigurable
    {
        /// <summary>
        /// Event that is triggered when the <see cref="IDynamicConfigurable"/> instance
        /// changes configuration types.
        /// </summary>
        event EventHandler<ConfigurationEventArgs> ConfigurationChanged;
    }
}
