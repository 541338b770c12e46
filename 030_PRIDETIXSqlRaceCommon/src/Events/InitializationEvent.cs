/*
 * Bool-payload event type that adds nothing to CompositePresentationEvent<bool>.
 */
namespace PRIDETIX.SqlRace.Common.Events
{
    internal class InitializationEvent : CompositePresentationEvent<bool>
    {
        public InitializationEvent()
        {
        }
    }
}
