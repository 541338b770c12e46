using System;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Abstractions.Services;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Base lifecycle of a service: Initiate once, then Start and Stop, each running the matching
    /// overridable step, logged, and ignored when the service is already in that state.
    /// </summary>
    public abstract class Service : IService
    {
        private readonly ILogger logger;

        protected Service(string name, ILogger logger)
        {
            Name = name;
            this.logger = logger;
        }

        public string Name { get; }

        public bool IsInitiated { get; private set; }

        public bool IsStarted { get; private set; }

        /// <summary>
        /// A throwing Initiating leaves IsInitiated false, so a later call tries again. The
        /// exception is logged and rethrown to the caller.
        /// </summary>
        public void Initiate()
        {
            if (IsInitiated)
            {
                return;
            }

            try
            {
                Initiating();
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to initiate {Name} due to {ex}");
                throw;
            }

            IsInitiated = true;
        }

        public void Start()
        {
            if (IsStarted)
            {
                return;
            }

            // Start before Initiate throws, while a second Start is quietly ignored.
            if (!IsInitiated)
            {
                throw new InvalidOperationException($"{Name} is not initiated.");
            }

            try
            {
                Starting();
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to start {Name} due to {ex}");
                throw;
            }

            // Set only after Starting returns, so a throwing start leaves the service stopped and
            // able to retry.
            IsStarted = true;
        }

        public void Stop()
        {
            if (!IsStarted)
            {
                return;
            }

            try
            {
                Stopping();
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to stop {Name} due to {ex}");
                throw;
            }

            // A throwing Stopping leaves IsStarted true, so Stop can be called again.
            IsStarted = false;
        }

        /// <summary>
        /// An override replaces this log line unless it calls the base.
        /// </summary>
        protected virtual void Initiating()
        {
            logger.Info($"{Name} initiated.");
        }

        protected virtual void Starting()
        {
            logger.Info($"{Name} started.");
        }

        protected virtual void Stopping()
        {
            logger.Info($"{Name} stopped.");
        }
    }
}
