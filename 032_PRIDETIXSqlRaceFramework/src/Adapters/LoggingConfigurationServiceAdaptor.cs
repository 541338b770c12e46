/*
 * Exports the logging configuration service registered with the service locator to MEF
 * composition, resolving it anew on each read of the property.
 */
using System.ComponentModel.Composition;
using PRIDETIX.SqlRace.Common.Services;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Framework.Adapters
{
    class LoggingConfigurationServiceAdaptor
    {
        [Export]
        public ILoggingConfigurationService LoggingConfigurationService
        {
            get { return ServiceLocator.GetInstance<ILoggingConfigurationService>(); }
        }
    }
}
