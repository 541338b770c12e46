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

        private IReadOnlyList<IService> GetServices()
        {
            var registered = serviceProvider?.GetService(typeof(IEnumerable<IService>)) as IEnumerable<IService>
                             ?? Enumerable.Empty<IService>();
            return serviceRepository.GetAll().Concat(registered).Distinct().ToList();
        }
    }
}
