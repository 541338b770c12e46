/*
 * Stores event definitions for one session. The constructor resolves a data-access object from
 * DataAccessFactory for that session's context, and Add forwards the whole collection to it
 * unchanged.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    internal class EventDefinitionRepository : IEventDefinitionRepository, ISessionSpecific
    {
        private readonly IEventDefinitionDal eventDefinitionDal;

        public EventDefinitionRepository(SessionContext sessionContext)
        {
            SessionContext = sessionContext;
            eventDefinitionDal = DataAccessFactory.GetInstance<IEventDefinitionDal>(SessionContext);
        }

        private SessionContext SessionContext { get; set; }

        public void Add(IEnumerable<EventDefinition> eventDefinitions)
        {
            eventDefinitionDal.Add(eventDefinitions);
        }
    }
}
