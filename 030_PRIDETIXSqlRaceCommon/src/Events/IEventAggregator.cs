/*
 * Public contract that hands out event objects by type; the type must derive from EventBase and
 * have a parameterless constructor.
 */
namespace PRIDETIX.SqlRace.Common.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();        
    }
}
