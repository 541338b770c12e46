using System;
using System.Collections.Generic;
using System.Linq;
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Abstractions.Services;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// Runs a set of services together: those in the repository, in their order, followed by any
    /// the service provider registers. Services are initiated, started and stopped in that order;
    /// stopping first cancels the shared token.
    /// </summary>
    public class ServiceHost
    {
        private readonly ILogger logger;
        private readonly ICancellationTokenProvider cancellationTokenProvider;
        private readonly ServiceRepository serviceRepository;
        private readonly IServiceProvider serviceProvider;

        public ServiceHost(ILogger logger, ICancellationTokenProvider cancellationTokenProvider,
            ServiceRepository serviceRepository)
            : this(logger, cancellationTokenProvider, serviceRepository, null)
        {
        }

        public ServiceHost(ILogger logger, ICancellationTokenProvider cancellationTokenProvider,
            ServiceRepository serviceRepository, IServiceProvider serviceProvider)
        {
            this.logger = logger;
            this.cancellationTokenProvider = cancellationTokenProvider;
            this.serviceRepository = serviceRepository;
            this.serviceProvider = serviceProvider;
        }

        public void InitiateAll()
        {
            foreach (var service in GetServices())
            {
                logger.Info($"Initiating {service.Name}.");
                service.Initiate();
            }
        }

        public void StartAll()
        {
            foreach (var service in GetServices())
            {
                logger.Info($"Starting {service.Name}.");
                service.Start();
            }
        }

        public void StopAll()
        {
            cancellationTokenProvider.Cancel();
            foreach (var service in GetServices())
            {
                logger.Info($"Stopping {service.Name}.");
                service.Stop();
            }
        }

        /// <summary>
        /// Raised with the UTC time once Terminate has finished.
        /// </summary>
        public event EventHandler<DateTime> TerminationComplete;

        /// <summary>
        /// Ends the host: the services still started are stopped, then TerminationComplete is
        /// raised.
        /// </summary>
        public void Terminate()
        {
            cancellationTokenProvider.Cancel();
            foreach (var service in GetServices().Where(x => x.IsStarted))
            {
                logger.Info($"Stopping {service.Name}.");
                service.Stop();
            }

            logger.Info("Service host terminated.");
            TerminationComplete?.Invoke(this, DateTime.UtcNow);
        }

        private IReadOnlyList<IService> GetServices()
        {
            var registered = serviceProvider?.GetService(typeof(IEnumerable<IService>)) as IEnumerable<IService>
                             ?? Enumerable.Empty<IService>();
            return serviceRepository.GetAll().Concat(registered).Distinct().ToList();
        }
    }
}
