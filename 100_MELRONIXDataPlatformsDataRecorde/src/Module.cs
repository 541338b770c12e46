/*
 * Implements the module lifecycle as a template. The public Initialise, InitialiseAsync, Start and
 * Stop methods guard against repeated calls, log progress and call the derived class's hook. Next
 * they set the state flags, then raise the matching event with the current UTC time. An exception
 * thrown by a hook is logged and rethrown with the flags left unchanged, so the call can be
 * retried. Stop clears both flags, so a module must be initialised again before a later Stop will
 * run its hook.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;

namespace MELRONIX.DataPlatforms.DataRecorder.Core
{
    public abstract class Module : IModule
    {
        private readonly ILogger logger;
        private readonly string moduleName;
        /// <summary>
        /// The private setters mean only the lifecycle methods below can change these flags, not
        /// derived classes.
        /// </summary>
        public bool IsInitialised { get; private set; }
        public bool IsStarted { get; private set; }

        public event EventHandler<DateTime> Initialised;
        public event EventHandler<DateTime> Started;
        public event EventHandler<DateTime> Stopped;

        protected Module(ILogger logger, string moduleName)
        {
            this.logger = logger;

            IsInitialised = false;
            IsStarted = false;
            this.moduleName = moduleName;
        }

        public void Initialise()
        {
            try
            {
                // A repeated call is logged as an error and returns without running Initialising
                // again; it does not throw.
                if (IsInitialised)
                {
                    logger.Error($"{moduleName} is already initialised.");
                    return;
                }

                logger.Info("Initialising " + moduleName);

                Initialising();

                // Set only after Initialising returns, so an exception there leaves the module
                // uninitialised and a retry runs the hook again.
                IsInitialised = true;
                logger.Info($"{moduleName} initialised.");

                // Raised after the flag is set; if a handler throws, the catch below logs and
                // rethrows while IsInitialised stays true.
                Initialised?.Invoke(this, DateTime.UtcNow);
            }
            catch (Exception ex)
            {
                logger.Error($"Error in initialising {moduleName} due to {ex}");
                throw;
            }
        }

        /// <summary>
        /// Uses the same guard and ordering as Initialise, awaiting the derived hook with the
        /// caller's token.
        /// </summary>
        public async Task InitialiseAsync(CancellationToken cancellationToken)
        {
            try
            {
                if (IsInitialised)
                {
                    logger.Error($"{moduleName} is already initialised.");
                    return;
                }

                logger.Info($"Initialising {moduleName}.");

                await InitialisingAsync(cancellationToken);

                logger.Info($"{moduleName} initialised.");

                IsInitialised = true;
                Initialised?.Invoke(this, DateTime.UtcNow);
            }
            catch (OperationCanceledException)
            {
                // Cancellation from the hook is logged as a warning instead of an error and
                // rethrown, leaving IsInitialised false.
                logger.Warning($"Initialisation cancelled for {moduleName}.");
                throw;
            }
            catch (Exception ex)
            {
                logger.Error($"Error in initialising {moduleName} due to {ex}");
                throw;
            }
        }

        public void Start()
        {
            try
            {
                // Only IsStarted is checked here, so Start runs Starting even when the module has
                // not been initialised.
                if (IsStarted)
                {
                    logger.Error($"{moduleName} is already started.");
                    return;
                }

                logger.Info($"Starting {moduleName}.");

                Starting();

                logger.Info($"{moduleName} started.");

                // Set after Starting succeeds, so a failing Starting leaves IsStarted false and
                // Start can be called again.
                IsStarted = true;
                Started?.Invoke(this, DateTime.UtcNow);
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to start {moduleName} due to {ex}");
                throw;
            }
        }

        public void Stop()
        {
            try
            {
                // Needs both flags; on a module that was never started, or was already stopped,
                // Stop logs an error and returns without calling Stopping.
                if (!IsStarted || !IsInitialised)
                {
                    logger.Error($"{moduleName} is not started or initialised.");
                    return;
                }

                logger.Info($"Stopping {moduleName}.");

                Stopping();

                logger.Info($"{moduleName} stopped.");

                IsStarted = false;
                // Because IsInitialised is cleared too, calling Start alone after this sets only
                // IsStarted, and a later Stop still returns early; Initialise must run again
                // first.
                IsInitialised = false;

                logger.Info($"{moduleName} stopped.");
                Stopped?.Invoke(this, DateTime.UtcNow);
            }
            catch (Exception ex)
            {
                logger.Error($"Failed to stop {moduleName} due to {ex}");
                throw;
            }
        }

        /// <summary>
        /// Derived classes do their real work in these hooks. Each is called at most once per
        /// guarded call above, and any exception it throws reaches the caller after logging.
        /// </summary>
        protected abstract void Initialising();
        protected abstract Task InitialisingAsync(CancellationToken cancellationToken);
        protected abstract void Starting();
        protected abstract void Stopping();
    }
}
