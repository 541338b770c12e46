/*
 * Exports the configuration container held by the service locator under the contract name
 * "ConfigurationContainer", the same name the configuration file adapter imports.
 */
using System.ComponentModel.Composition;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Framework.Adapters
{
    internal class ConfigurationContainerAdapter
    {
        [Export("ConfigurationContainer")]
        public IConfigurationContainer ConfigurationContainer
        {
            get { return ServiceLocator.GetInstance<IConfigurationContainer>(); }
        }
    }
}
