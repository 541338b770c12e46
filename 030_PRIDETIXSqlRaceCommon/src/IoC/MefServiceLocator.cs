/*
 * Adapts a MEF export provider to the common service locator base class, resolving services by
 * contract name.
 */
namespace PRIDETIX.SqlRace.Common.IoC
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.ComponentModel.Composition.Hosting;
    using System.Linq;
    using CommonServiceLocator;

    internal class MefServiceLocator : ServiceLocatorImplBase, IServiceLocator
    {
        private readonly ExportProvider provider;

        public MefServiceLocator(ExportProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// An explicit key wins; otherwise the contract name comes from the service type. When
        /// several exports match, the first is returned; when none match, ActivationException is
        /// thrown.
        /// </summary>
        protected override object DoGetInstance(Type serviceType, string key)
        {
            key = key ?? AttributedModelServices.GetContractName(serviceType);

            var candidates = provider.GetExports<object>(key);
            if (candidates.Any())
            {
                return candidates.First().Value;
            }

            throw new ActivationException(string.Format("Could not locate any instances of contract {0}", key));
        }

        /// <summary>
        /// Returns every export under the type's contract name, or an empty sequence when nothing
        /// matches.
        /// </summary>
        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return provider.GetExportedValues<object>(AttributedModelServices.GetContractName(serviceType));
        }
    }
}
