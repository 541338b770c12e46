/*
 * Gives callers the session event service by resolving ISessionEventService from the service
 * locator on each call.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain.Events
{
    public static class EventsFactory
    {
        public static ISessionEventService CreateSessionEventService()
        {
            return ServiceLocator.GetInstance<ISessionEventService>();
        }
    }
}
