using ServiceLocator = PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl.ServiceLocator;

namespace PRIDETIX.SqlRace.Framework
{
    /// <summary>
    /// Adds services to SQL Race's service container once Core.Initialize has built it.
    /// </summary>
    internal static class ContainerProvider
    {
        /// <summary>
        /// From now on the container resolves TFrom to one TTo made here.
        /// </summary>
        public static void RegisterType<TFrom, TTo>()
            where TFrom : class
            where TTo : TFrom, new()
        {
            ServiceLocator.RegisterInstance<TFrom>(new TTo());
        }
    }
}
