namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    /// <summary>
    /// A change to one stored event, waiting to be written: the event affected and what kind of
    /// change it is.
    /// </summary>
    internal class EventUpdate
    {
        public EventUpdate(Event eventAffected, EventUpdateType eventUpdateType)
        {
            EventAffected = eventAffected;
            EventUpdateType = eventUpdateType;
        }

        public Event EventAffected { get; }

        public EventUpdateType EventUpdateType { get; }
    }
}
