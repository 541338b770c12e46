using System;

namespace ZenteRix.Api
{
    /// <summary>
    /// Work that services register to run when the program shuts down (saving settings, layouts, ...).
    /// </summary>
    public interface IShutdownProcessRegistry
    {
        void Register(Guid owner, Action shutdownProcess);

        /// <summary>
        /// Runs the registered work once, in the order it was registered.
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Removes the owner's shutdown processes.
        /// </summary>
        void Unregister(Guid owner);
    }
}
