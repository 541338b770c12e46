/*
 * Exports the service locator's event aggregator to MEF composition, resolving it again on every
 * read.
 */
using System.ComponentModel.Composition;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Framework.Adapters
{
    class EventAggregatorAdapter
    {
        [Export]
        public IEventAggregator EventAggregator
        {
            get { return ServiceLocator.GetInstance<IEventAggregator>(); }
        }
    }
}
