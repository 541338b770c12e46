using System.Collections.Generic;
using MELRONIX.DataPlatforms.Abstractions.Services;

namespace MELRONIX.DataPlatforms.Core
{
    /// <summary>
    /// The services a host runs, in the order they were added.
    /// </summary>
    public class ServiceRepository
    {
        private readonly List<IService> services = new();

        public void Add(IService service)
        {
            lock (services)
            {
                services.Add(service);
            }
        }

        public IReadOnlyList<IService> GetAll()
        {
            lock (services)
            {
                return services.ToArray();
            }
        }
    }
}
