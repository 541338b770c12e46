using System;
using System.Collections.Generic;
using ZenteRix.Api.Core.Diagnostics;

namespace ZenteRix.Api
{
    /// <summary>
    /// Runs the registered shutdown work in registration order; work that fails is logged and the rest still runs.
    /// </summary>
    public sealed class ShutdownProcessRegistry : IShutdownProcessRegistry
    {
        private readonly object gate = new object();
        private readonly List<(Guid Owner, Action Process)> processes = new List<(Guid, Action)>();
        private readonly ILogger logger;

        public ShutdownProcessRegistry(ILogger logger)
        {
            this.logger = logger;
        }

        public void Register(Guid owner, Action shutdownProcess)
        {
            lock (gate)
            {
                // Null is rejected here, so Shutdown never meets a null action. One owner may
                // register several processes.
                processes.Add((owner, shutdownProcess ?? throw new ArgumentNullException(nameof(shutdownProcess))));
            }
        }

        public void Unregister(Guid owner)
        {
            lock (gate)
            {
                // Removes every process registered by this owner, and does nothing if there is
                // none.
                processes.RemoveAll(p => p.Owner == owner);
            }
        }

        public void Shutdown()
        {
            (Guid Owner, Action Process)[] toRun;
            lock (gate)
            {
                // The list is copied and cleared under the lock, then run outside it. A process
                // may therefore register or unregister without deadlock, and a second Shutdown
                // runs nothing that has already run.
                toRun = processes.ToArray();
                processes.Clear();
            }

            foreach (var process in toRun)
            {
                try
                {
                    process.Process();
                }
                catch (Exception ex)
                {
                    logger.Error($"Shutdown process of {process.Owner} failed", ex);
                }
            }
        }
    }
}
