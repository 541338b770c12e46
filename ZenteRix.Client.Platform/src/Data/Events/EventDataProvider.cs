using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Collections;
using SELNEVO.Core;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Platform.Data;
using ZenteRix.Client.Platform.Sessions;

namespace ZenteRix.Client.Platform.Data.Events
{
    /// <summary>
    /// <see cref="IEventDataProvider"/>: the events of each loaded composite session, read from its SQL Race sessions
    /// when it is loaded (or its sessions change) and kept in time order; an event added to one of its sessions later
    /// joins them and is announced. Events at one time are spread by a nanosecond each in their unique timestamps.
    /// </summary>
    public sealed class EventDataProvider : IEventDataProvider, IDisposable
    {
        /// <summary>
        /// Guards both dictionaries. The session service's handlers, the sessions' ItemAdded
        /// handlers and the readers all reach them.
        /// </summary>
        private readonly object sync = new object();
        private readonly ISessionService sessionService;
        private readonly Dictionary<CompositeSessionKey, List<SessionEventItem>> events = new Dictionary<CompositeSessionKey, List<SessionEventItem>>();
        /// <summary>
        /// Keeps the exact delegates attached to each session's ItemAdded so Unfollow can detach
        /// them. A lambda cannot be removed by writing it again.
        /// </summary>
        private readonly Dictionary<CompositeSessionKey, List<(Session session, EventHandler<ItemEventArgs> handler)>> followed =
            new Dictionary<CompositeSessionKey, List<(Session, EventHandler<ItemEventArgs>)>>();

        public EventDataProvider(ISessionService sessionService)
        {
            this.sessionService = sessionService;
            sessionService.CompositeSessionLoaded += OnCompositeSessionLoaded;
            // A composite session whose sessions changed is handled as a fresh load: its events
            // are read again and its sessions followed again.
            sessionService.CompositeSessionParametersChanged += OnCompositeSessionLoaded;
            sessionService.CompositeSessionUnloaded += OnCompositeSessionUnloaded;
            // Composite sessions loaded before this provider existed raise no Loaded event, so
            // they are followed here.
            foreach (var compositeSession in sessionService.CompositeSessionContainerControllers.SelectMany(c => c.CompositeSessions))
            {
                Follow(compositeSession);
            }
        }

        public event EventHandler<SessionEventDataArgs> SessionEventDataUpdated;

        public event EventHandler<SessionEventDataArgs> SessionEventDataProcessed;

        public IEnumerable<SessionEventItem> GetSortedEventDataForCompositeSession(CompositeSessionKey compositeSessionKey)
        {
            lock (sync)
            {
                if (events.TryGetValue(compositeSessionKey, out var items))
                {
                    // Returns a copy so the caller can enumerate outside the lock while
                    // OnEventAdded inserts into the list.
                    return items.ToList();
                }
            }

            // A composite session not yet followed is read on every call and never cached. An
            // unknown key gives an empty list.
            var compositeSession = sessionService.CompositeSessionContainerControllers.SelectMany(c => c.CompositeSessions)
                .FirstOrDefault(s => s.Key == compositeSessionKey);
            return compositeSession == null ? new List<SessionEventItem>() : Read(compositeSession);
        }

        public void Dispose()
        {
            sessionService.CompositeSessionLoaded -= OnCompositeSessionLoaded;
            sessionService.CompositeSessionParametersChanged -= OnCompositeSessionLoaded;
            sessionService.CompositeSessionUnloaded -= OnCompositeSessionUnloaded;
            lock (sync)
            {
                // Copies the keys because Unfollow removes them from followed inside this loop.
                foreach (var key in followed.Keys.ToList())
                {
                    Unfollow(key);
                }
            }
        }

        private void OnCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            Follow(e.CompositeSessionController);
            // The item is null because the whole list was read again rather than one event added.
            SessionEventDataProcessed?.Invoke(this, new SessionEventDataArgs(e.CompositeSessionController, null));
        }

        /// <summary>
        /// Reads the composite session's events and follows the events added to its sessions.
        /// </summary>
        private void Follow(ICompositeSessionController compositeSession)
        {
            lock (sync)
            {
                // Detaches any earlier handlers first, so a reload does not attach a second
                // handler to the same session.
                Unfollow(compositeSession.Key);
                var handlers = new List<(Session, EventHandler<ItemEventArgs>)>();
                foreach (var session in SessionsOf(compositeSession))
                {
                    // Captures this composite session and session, so the event is described by
                    // that session's own definitions. An item that is not an Event arrives as null
                    // and is ignored.
                    EventHandler<ItemEventArgs> handler = (s, args) => OnEventAdded(compositeSession, session, args.Item as Event);
                    session.Events.ItemAdded += handler;
                    handlers.Add((session, handler));
                }

                followed[compositeSession.Key] = handlers;
                // The handlers are attached before the read. An event raised meanwhile waits on
                // the lock until this list is stored.
                events[compositeSession.Key] = Read(compositeSession);
            }
        }

        private void OnCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            lock (sync)
            {
                Unfollow(e.CompositeSessionKey);
                events.Remove(e.CompositeSessionKey);
            }
        }

        private void OnEventAdded(ICompositeSessionController compositeSession, Session session, Event sessionEvent)
        {
            if (sessionEvent == null)
            {
                return;
            }

            SessionEventItem item;
            lock (sync)
            {
                // The composite session may have been unloaded after the handler started. Its
                // event is then dropped without being announced.
                if (!events.TryGetValue(compositeSession.Key, out var items))
                {
                    return;
                }

                item = ToItem(session, sessionEvent);
                // Inserts after every event at the same or an earlier time, so the new event goes
                // last among ties. With no earlier event, or an empty list, the index is 0.
                var index = items.FindLastIndex(i => i.TimeStamp <= item.TimeStamp) + 1;
                // For example, with events at 100 holding unique times 100 and 101, a new event at
                // 100 goes in at index 2 with unique time 102.
                item.UniqueTimestamp = index > 0 && items[index - 1].TimeStamp == item.TimeStamp
                    ? items[index - 1].UniqueTimestamp + 1
                    : item.TimeStamp;
                items.Insert(index, item);
            }

            // Raised outside the lock so subscribers do not hold up readers or other sessions'
            // additions.
            SessionEventDataUpdated?.Invoke(this, new SessionEventDataArgs(compositeSession, item));
        }

        private void Unfollow(CompositeSessionKey key)
        {
            if (!followed.TryGetValue(key, out var handlers))
            {
                return;
            }

            foreach (var (session, handler) in handlers)
            {
                // Removes the same delegate instance that Follow added.
                session.Events.ItemAdded -= handler;
            }

            followed.Remove(key);
        }

        private static IEnumerable<Session> SessionsOf(ICompositeSessionController compositeSession)
        {
            // Only SessionController instances carry a SQL Race Session. Other controllers add no
            // events.
            return compositeSession.SessionControllers.OfType<SessionController>().Select(s => s.Session);
        }

        /// <summary>
        /// The events of all the composite session's sessions, in time order.
        /// </summary>
        private static List<SessionEventItem> Read(ICompositeSessionController compositeSession)
        {
            // The full long range takes every event. OrderBy is stable, so events at one time keep
            // their session order.
            var items = SessionsOf(compositeSession)
                .SelectMany(session => session.Events.GetEventData(long.MinValue, long.MaxValue).Select(e => ToItem(session, e)))
                .OrderBy(i => i.TimeStamp)
                .ToList();
            for (var i = 0; i < items.Count; i++)
            {
                // For example, times 5, 5, 5, 9 get the unique times 5, 6, 7, 9.
                items[i].UniqueTimestamp = i > 0 && items[i - 1].TimeStamp == items[i].TimeStamp ? items[i - 1].UniqueTimestamp + 1 : items[i].TimeStamp;
            }

            return items;
        }

        /// <summary>
        /// The event as the displays show it: its definition's id, description and priority, its group and status.
        /// </summary>
        private static SessionEventItem ToItem(Session session, Event sessionEvent)
        {
            // With no matching definition, the description is empty and the priority is Unknown.
            var definition = session.EventDefinitions.FirstOrDefault(d => d.EventDefinitionId == sessionEvent.EventDefinitionKey);
            var sqlRaceDefinition = definition == null ? null : new SqlRaceEventDefinition(definition);
            // The invariant text of the definition key is the DisplayId that the event filters
            // match. SessionEpoch is the date of the recording, with no time of day.
            return new SessionEventItem(
                sessionEvent.EventDefinitionKey.ToString(CultureInfo.InvariantCulture),
                sessionEvent.EventDefinitionKey,
                sessionEvent.TimeStamp,
                sqlRaceDefinition?.Description ?? string.Empty,
                sessionEvent.GroupName,
                sqlRaceDefinition?.Priority ?? EventPriority.Unknown,
                sessionEvent.StatusText)
            {
                SessionEpoch = session.TimeOfRecording.Date,
            };
        }
    }
}
