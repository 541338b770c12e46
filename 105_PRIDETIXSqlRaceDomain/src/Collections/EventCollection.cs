/*
 * Holds a session's events. Reads take a time range from the event repository and, for a
 * file-based session, append the events stored in the session's file; conversions are then applied
 * before the list is returned. Adds go through validation against the session's definitions
 * (skipped for remote connections), the repository, the session's event counter, conversion, an
 * aggregator publish and ItemAdded, while the internal variants skip either the repository or the
 * notifications. Definitions and conversions come from the settable dictionaries when set,
 * otherwise from the session. Reads register a reset event and share one cancellation token, so
 * Close cancels pending repository reads and waits for those still running.
 */
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Domain.Events;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Formatting;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Server;
using PRIDETIX.SqlRace.Domain.Repositories.Events;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    public class EventCollection
    {
        /// <summary>
        /// Thrown by Validate when the raw value count differs from the number of conversion names
        /// in the matched definition.
        /// </summary>
        private const string RawDataConversionMismatchMessage = "The number of elements" +
                                    " in the event RawData should be the same as the number of conversion names in the event definition.";
        /// <summary>
        /// Format slots: {0} is the event definition key and {1} the group name, filled in by
        /// Validate.
        /// </summary>
        private const string EventDefinitionMissingMessage = "The definition for eventDefinitionKey: {0} with groupName: {1} does not exist. Use the ConfigurationSet.AddEventDefinition() or " + 
                                                             "ConfigurationSet.AddEventDefinitions() method to add the EventDefinition for this event first.";
        private readonly IEventRepository repository;
        private readonly Session session;
        private readonly IEventAggregator eventAggregator;
        private readonly IFileSessionLoaderStore fileSessionLoaderStore;
        private readonly SessionIndexer sessionIndexer;
        private readonly IAutoResetEventAdapterFactory autoResetEventAdapterFactory;
        /// <summary>
        /// Each read registers a reset event that is set and removed when it finishes, so Close
        /// can wait for reads still in progress.
        /// </summary>
        private readonly ConcurrentDictionary<IAutoResetEventAdapter, bool> autoResetEvents = new ConcurrentDictionary<IAutoResetEventAdapter, bool>();
        /// <summary>
        /// Only Close cancels it; its token goes to the repository query in GetEventsForTimeRange
        /// so running reads can stop early.
        /// </summary>
        private readonly System.Threading.CancellationTokenSource cancellationTokenSource = new System.Threading.CancellationTokenSource();
        /// <summary>
        /// The file loader store comes from the service locator. Both dictionaries start null, so
        /// lookups use the session until a caller sets them.
        /// </summary>
        internal EventCollection(IEventRepository repository, Session session, IEventAggregator eventAggregator, IAutoResetEventAdapterFactory autoResetEventAdapterFactory)
        {
            this.repository = repository;
            this.session = session;
            this.eventAggregator = eventAggregator;
            this.EventDefinitions = null;
            this.Conversions = null;
            this.autoResetEventAdapterFactory = autoResetEventAdapterFactory;
            this.fileSessionLoaderStore = ServiceLocator.GetInstance<IFileSessionLoaderStore>();
            this.sessionIndexer = new SessionIndexer(this.session.SessionContext);
        }

        /// <summary>
        /// When non-null this replaces the session's definitions for every lookup, even when it is
        /// empty, so an empty dictionary makes batch reads drop all events not in the "Unknown"
        /// group.
        /// </summary>
        public Dictionary<string, EventDefinition> EventDefinitions { get; set; }

        /// <summary>
        /// GetEventConversionDictionary falls back to the session when this is null or empty, but
        /// GetConversion falls back only when it is null, so an empty dictionary leaves
        /// GetDisplayText with no conversions.
        /// </summary>
        public Dictionary<string, ConversionBase> Conversions { get; set; }

        public IList<Event> GetEventData(long startTime, long endTime)
        {
            // With no repository or reset-event factory nothing can be read or tracked, so an
            // empty list is returned instead of throwing.
            if (repository == null || autoResetEventAdapterFactory == null)
            {
                return new List<Event>();
            }

            // Created unsignalled, so Close blocks on it until the finally block below sets it.
            IAutoResetEventAdapter resetEventAdapter = autoResetEventAdapterFactory.Create(false);
            IList<Event> events;
            try
            {
                this.autoResetEvents.TryAdd(resetEventAdapter, true);
                events = GetEventsForTimeRange(startTime, endTime);
                ApplyConversionToEvents(events);
            }
            finally
            {
                // Set in finally so a failed read still releases Close; it is set before removal
                // so a Close already waiting on it returns at once.
                resetEventAdapter.Set();
                this.autoResetEvents.TryRemove(resetEventAdapter, out _);
            }

            return events;
        }

        private IList<Event> GetEventsForTimeRange(long startTime, long endTime)
        {
            IList<Event> events = repository.GetEvents(startTime, endTime, cancellationTokenSource.Token);
            
            // For file-backed sessions the file's events are appended after the repository's
            // events; a failed file read adds nothing.
            if (session.SessionContext is FileSessionContext context)
            {   
                IList<Event> eventsInFile = TryGetEventsFromSessionFile(startTime, endTime, context.FilePath);
                events = events.Concat(eventsInFile).ToList();   
            }

            return events;
        }

        private IList<Event> TryGetEventsFromSessionFile(long startTime, long endTime, string filePath)
        {
            var events = new List<Event>();
            try
            {
                events = fileSessionLoaderStore.GetSessionLoaderForFile(filePath, false).GetEventData(startTime, endTime).ToList();
            }
            catch (Exception exception)
            {
                // Failures are logged and swallowed, so the caller still gets the repository
                // events.
                Log.Error(session.Key, "Error getting event data for Session: {0}; {1}, {2}", session.Key, exception.Message, exception.StackTrace);
            }
            finally
            {
                // The list stays empty when the read throws, so the session is flushed only after
                // a successful read that returned at least one event.
                if (events.Any())
                {
                    session.Flush();
                }
            }
            return events;
        }

        private void ApplyConversionToEvent(Event @event)
        {
            // Single-event path used by OnEventDataAdded; unlike the batch path, an "Unknown"
            // event without a definition still gets the null conversion.
            var allConversions = GetEventConversionDictionary();
            EventDefinition ed = GetEventDefinition(@event);
            // Conversion runs when a definition exists or the group is "Unknown"; an "Unknown"
            // event without a definition goes through the null conversion.
            if (ed != null || @event.GroupName == "Unknown")
                ApplyConversions(@event, ed, allConversions);
        }

        private void ApplyConversionToEvents(IList<Event> events)
        {
            var allConversions = GetEventConversionDictionary();

            Dictionary<string, EventDefinition> eventDefinitions = GetEventDefinitionDictionary();
            // Walks backwards so RemoveAt never shifts an index still to be visited. Example: with
            // three events where index 1 has no definition, removing it at i = 1 leaves index 0 in
            // place for the next step. "Unknown" events without a definition are kept here but
            // left unconverted.
            for (int i = events.Count - 1; i >= 0; i--)
            {
                if (eventDefinitions.TryGetValue(events[i].Key, out EventDefinition eventDefinition))
                {
                    ApplyConversions(events[i], eventDefinition, allConversions);
                }
                else if (events[i].GroupName != "Unknown")
                {
                    // Event not found in session or configurationset, just remove it, ignore Unknown
                    events.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// An empty Conversions dictionary counts as unset here.
        /// </summary>
        private IDictionary<string, ConversionBase> GetEventConversionDictionary()
        {
            if (this.Conversions != null && this.Conversions.Count > 0)
            {
                return this.Conversions;
            }
            return session.UniqueConversions;
        }

        /// <summary>
        /// Builds a new dictionary on each call; when two session definitions share a key, the
        /// later one wins.
        /// </summary>
        private Dictionary<string, EventDefinition> GetEventDefinitionDictionary()
        {
            if (EventDefinitions != null)
            {
                return EventDefinitions;
            }

            Dictionary<string, EventDefinition> result = new Dictionary<string, EventDefinition>();
            for (int i = 0; i < session.EventDefinitions.Count; i++)
            {
                result[session.EventDefinitions[i].Key] = session.EventDefinitions[i];
            }
            return result;
        }

        /// <summary>
        /// Example: id 12 and group "Brakes" give "12Brakes"; the invariant culture keeps the
        /// digits the same whatever the thread's culture.
        /// </summary>
        private string CreateKey(int id, string groupName)
        {
            return id.ToString(System.Globalization.CultureInfo.InvariantCulture) + groupName;
        }

        public IList<Event> GetEventDataByDefinition(long startTime, long endTime, int eventDefinitionKey)
        {
            // Filters after conversion, so events already dropped for lacking a definition never
            // reach this test.
            return GetEventData(startTime, endTime).Where(e => e.EventDefinitionKey == eventDefinitionKey).ToList();
        }

        public IList<Event> GetEventDataByPriority(long startTime, long endTime, EventPriorityType priority)
        {
            var sessionEvents = new List<Event>();
            foreach (var evt in GetEventData(startTime, endTime))
            {
                EventDefinition eventDefinition;
                // Always uses the session's definitions, ignoring the EventDefinitions override;
                // events whose key is not found there are dropped.
                if (session.UniqueEventDefinitions.TryGetValue(CreateKey(evt.EventDefinitionKey, evt.GroupName), out eventDefinition))
                {
                    if (eventDefinition.Priority == priority)
                        sessionEvents.Add(evt);
                }
            }
            return sessionEvents;
        }

        public void AddEventData(int eventDefinitionKey, string groupName, long timeStamp, IList<double> rawData)
        {
            // The shorter overloads default to not editable with an empty status text.
            AddEventData(eventDefinitionKey, groupName, timeStamp, rawData, false, string.Empty);
        }

        public void AddEventData(int eventDefinitionKey, string groupName, long timeStamp, IList<double> rawData, bool editable)
        {
            AddEventData(eventDefinitionKey, groupName, timeStamp, rawData, editable, string.Empty);
        }

        public void AddEventData(int eventDefinitionKey, string groupName, long timeStamp, IList<double> rawData, bool editable, string statusText)
        {
            var evtData = new Event(eventDefinitionKey, groupName, timeStamp, rawData, editable, statusText)
            {
                SessionId = session.Id,
            };
            // Validation throws before the repository write, so an invalid event is never stored,
            // counted or announced.
            Validate(evtData);
            // If the repository rejects the event, it is neither counted, converted nor announced.
            if (!repository.Add(evtData))
                return;

            session.SessionEntityCounters.SessionEvents.Increment();

            OnEventDataAdded(evtData);
        }

        /// <summary>
        /// Unlike AddEventData there is no validation, SessionId is not set here, and the event is
        /// counted and announced whatever Add returns.
        /// </summary>
        internal void AddEvent(Event eventData)
        {
            if (session == null || session.Disposed)
                throw new System.ObjectDisposedException("Error EventCollection.AddEvent; Session is null or Disposed");

            if (repository == null)
                throw new System.NullReferenceException("Error EventCollection.AddEvent; IEventRepository is null");

            repository.Add(eventData);

            session.SessionEntityCounters.SessionEvents.Increment();

            OnEventDataAdded(eventData);
        }

        /// <summary>
        /// Stores and counts without conversion or notifications; SessionId is set before the write
        /// so the stored event carries it.
        /// </summary>
        internal void AddNoEvent(Event eventData)
        {
            session.SessionEntityCounters.SessionEvents.Increment();
            eventData.SessionId = session.Id;
            repository.Add(eventData);
        }

        /// <summary>
        /// Counts, converts and announces the event without writing it to the repository.
        /// </summary>
        internal void  AddNoRepository(Event eventData)
        {
            session.SessionEntityCounters.SessionEvents.Increment();
            eventData.SessionId = session.Id;
            OnEventDataAdded(eventData);
        }

        public event EventHandler<ItemEventArgs> ItemAdded;
        /// <summary>
        /// Conversion runs first, so aggregator subscribers and ItemAdded handlers see converted
        /// values.
        /// </summary>
        private void OnEventDataAdded(Event eventData)
        {
            this.ApplyConversionToEvent(eventData);

            this.PublishAddedEvent(eventData);

            ItemAdded?.Invoke(this, new ItemEventArgs(session.Key, eventData));
        }

        private void PublishAddedEvent(Event item)
        {
            // The payload pairs the event with this collection's SessionIndexer, built once from
            // the session context in the constructor.
            this.eventAggregator.GetEvent<EntityAddedEvent<KeyValuePair<SessionIndexer, Event>>>().Publish(new KeyValuePair<SessionIndexer, Event>(sessionIndexer, item));
        }

        private void PublishRemovedEvent(Event item)
        {
            this.eventAggregator.GetEvent<EntityRemovedEvent<KeyValuePair<SessionIndexer, Event>>>().Publish(new KeyValuePair<SessionIndexer, Event>(sessionIndexer, item));
        }

        private void Validate(Event eventData)
        {
            // Remote connections skip both checks.
            if (!session.SessionContext.ConnectionContext.IsRemote)
            {
                EventDefinition matchedEventDefinition;
                if (!session.UniqueEventDefinitions.TryGetValue(CreateKey(eventData.EventDefinitionKey, eventData.GroupName), out matchedEventDefinition))
                {
                    var errorMessage = string.Format(EventDefinitionMissingMessage, eventData.EventDefinitionKey, eventData.GroupName);
                    Log.Debug(session.Key, errorMessage);
                    throw new InvalidOperationException(errorMessage);
                }

                // Example: a definition naming three conversion functions requires exactly three
                // raw values; two or four throw.
                if (matchedEventDefinition.ConversionFunctionNames.Count != eventData.RawData.Count)
                {
                    Log.Debug(session.Key, RawDataConversionMismatchMessage);
                    throw new InvalidOperationException(RawDataConversionMismatchMessage);
                }
            }
        }

        private static void ApplyConversions(Event eventData, EventDefinition eventDefinition, IDictionary<string, ConversionBase> allConversions)
        {
            try
            {
                // A null definition only reaches here from ApplyConversionToEvent, for
                // "Unknown"-group events.
                if (eventDefinition == null) //GroupName = Unknown
                {
                    // Use Null Conversion, convert data anyway, or else it will be missing in event data page
                    if (!allConversions.TryGetValue("EVENTS_CONV_NULL", out ConversionBase conversion))
                    {
                        // Without a null conversion the raw values are left unconverted.
                        return;
                    }
                    for (int i = 0; i < eventData.RawData.Count; i++)
                    {
                        eventData.SetConvertedData(i, conversion.Convert(eventData.RawData[i]));
                    }
                    return;
                }

                // A name missing from the dictionary throws before any value is converted; the
                // catch below logs it and the event stays unconverted.
                List<ConversionBase> conversions = eventDefinition.ConversionFunctionNames.Select(conversionFunctionName => allConversions[conversionFunctionName]).ToList();

                // Converts only indexes present in both lists: four raw values and three
                // conversions convert indexes 0 to 2 and leave index 3 unconverted.
                int tempCount = Math.Min(eventData.RawData.Count, conversions.Count);
                for (int index = 0; index < tempCount; index++)
                {
                    eventData.SetConvertedData(index, conversions[index].Convert(eventData.RawData[index]));
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so one bad event does not stop the caller's
                // loop.
                Common.Log.Error($"Conversion {eventDefinition?.ConversionFunctionNames[0]} is missing for application {eventDefinition?.GroupName}. Exception: {ex.Message}");
            }
        }

        /// <summary>
        /// A non-null override is the only source; a key missing from it yields null and the
        /// session is not consulted.
        /// </summary>
        private EventDefinition GetEventDefinition(Event eventData)
        {
            EventDefinition result;
            string key = CreateKey(eventData.EventDefinitionKey, eventData.GroupName);
            if (this.EventDefinitions != null)
            {
                this.EventDefinitions.TryGetValue(key, out result);
            }
            else
            {
                result = session.GetEventDefinition(key);
            }
            return result;
        }

        private ConversionBase GetConversion(string conversionName)
        {
            ConversionBase result;
            if (this.Conversions != null)
            {
                this.Conversions.TryGetValue(conversionName, out result);
            }
            else
            {
                result = session.GetConversion(conversionName);
            }
            return result;
        }

        public string GetDisplayText(Event eventData)
        {
            EventDefinition evdEventDefinition = this.GetEventDefinition(eventData);
            StringBuilder stringBuilder = new StringBuilder();
            if (evdEventDefinition == null)
            {
                return string.Empty;
            }
            for (int i = 0; i < evdEventDefinition.ConversionFunctionNames.Count; i++)
            {
                string text = evdEventDefinition.ConversionFunctionNames[i];
                // The first name containing "CONV_NULL" ends the text, so values after it are
                // never shown.
                if (text.Contains("CONV_NULL"))
                {
                    break;
                }
                ConversionBase conversion = this.GetConversion(text);
                if (conversion == null)
                {
                    // An unresolved conversion adds no text; later values are still shown.
                    continue;
                }
                // Each piece is the formatted value, its units and a space; the final Trim removes
                // the trailing space.
                stringBuilder.Append(ConversionRuleFormatting.GetConvertedText(conversion, eventData.GetConvertedData(i), "") + conversion.Units + " ");
            }
            return stringBuilder.ToString().Trim();
        }

        public void Remove(Event eventData)
        {
            // Subscribers are notified before the repository removal runs.
            this.PublishRemovedEvent(eventData);

            repository.Remove(eventData);
        }

        internal void RemoveNoRepository(Event eventData)
        {
            this.PublishRemovedEvent(eventData);
        }

        internal void RemoveNoEvent(Event eventData)
        {
            repository.Remove(eventData);
        }

        internal void Close()
        {
            // Cancelling first lets repository reads still in progress stop early, so the waits
            // below are shorter.
            this.cancellationTokenSource.Cancel();
            
            // Keys is a snapshot, so reads that start after this point are not waited on.
            foreach (var resetEvent in this.autoResetEvents.Keys)
            {
                // A read that finishes before the wait has already set its event, so WaitOne
                // returns at once; a timeout is only logged and the loop goes on.
                if (!resetEvent.WaitOne(TimeSpan.FromSeconds(30)))
                {
                    Log.Error("Timeout happened during cancellation of event processing");
                }
            }

            this.autoResetEvents.Clear();
        }
    }
}
