/*
 * Exports the metrics service registered with the service locator to MEF, resolving it anew on
 * each read.
 */
using System.ComponentModel.Composition;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Framework.Adapters
{
    class MetricsAdapter
    {
        [Export]
        public IMetricsService2 MetricsService
        {
            get { return ServiceLocator.GetInstance<IMetricsService2>(); }
        }
    }
}
