/*
 * Exposes a Session through the ISessionInternal interface by forwarding every event subscription,
 * property read and method call to the wrapped instance. The proxy holds no state of its own
 * beyond that reference, so each read reflects the session at the moment of the call. Method
 * overloads that lack a notifyClient argument pass false.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    internal class SessionInternalProxy : ISessionInternal
    {
        private readonly Session session;

        public SessionInternalProxy(ISession session)
        {
            // The cast throws InvalidCastException for any other ISession implementation; a null
            // passes the cast and fails only when a member is first used.
            this.session = (Session)session;
        }

        /// <summary>
        /// The caller's delegate is attached directly to the session's event, so removing it
        /// through either the proxy or the session detaches the same delegate, and handlers see the
        /// sender the session raises with.
        /// </summary>
        public event EventHandler<SessionEventArgs> FunctionParametersAdded
        {
            add
            {
                session.FunctionParametersAdded += value;
            }
            remove
            {
                session.FunctionParametersAdded -= value;
            }
        }

        public event EventHandler<SessionEventArgs> FunctionParametersRemoved
        {
            add
            {
                session.FunctionParametersRemoved += value;
            }
            remove
            {
                session.FunctionParametersRemoved -= value;
            }
        }

        public event EventHandler<SessionEventArgs> ParametersAdded
        {
            add
            {
                session.ParametersAdded += value;
            }
            remove
            {
                session.ParametersAdded -= value;
            }
        }

        public event EventHandler<SessionEventArgs> RdaParametersChanged
        {
            add
            {
                session.RdaParametersChanged += value;
            }
            remove
            {
                session.RdaParametersChanged -= value;
            }
        }

        /// <summary>
        /// Like the other events, this one is forwarded to the session.
        /// </summary>
        public event EventHandler<SessionClosedArgs> SessionClosed
        {
            add
            {
                session.SessionClosed += value;
            }
            remove
            {
                session.SessionClosed -= value;
            }
        }
        public event EventHandler<SessionStatusChangedEventArgs> SessionStatusChangedEventOccurred
        {
            add
            {
                session.SessionStatusChangedEventOccurred += value;
            }
            remove
            {
                session.SessionStatusChangedEventOccurred -= value;
            }
        }

        public ReadOnlyCollection<ApplicationGroup> ApplicationGroups
        {
            get { return session.ApplicationGroups; }
        }

        public IReadOnlyList<SessionKey> Associates
        {
            get
            {
                // Wraps the list from AsNewList in a new ReadOnlyCollection on each access, so
                // callers cannot add or remove associates through the returned list.
                return new ReadOnlyCollection<SessionKey>(session.Associates.AsNewList());
            }
        }

        public IMutableChannelDataReader PrimaryChannelDataReader {
            get
            {
                // Read through the session's channel context on every access rather than stored,
                // so it follows whichever context the session holds at the time.
                return session.SessionChannelContext.PrimaryChannelDataReader;
            }
        }

        public SessionDataItemsCollection<Constant> Constants
        {
            get { return session.Constants; }
        }

        /// <summary>
        /// Only getters are exposed here and for the other time values, so session times cannot be
        /// changed through this interface.
        /// </summary>
        public long CoverageCursor
        {
            get { return session.CoverageCursor; }
        }

        public bool Disposed
        {
            get { return session.Disposed; }
        }

        public long EndTime
        {
            get { return session.EndTime; }
        }

        public DateTime? EpochDate
        {
            get { return session.EpochDate; }
        }

        public ReadOnlyCollection<EventDefinition> EventDefinitions
        {
            get { return session.EventDefinitions; }
        }

        public EventCollection Events
        {
            get { return session.Events; }
        }

        public Guid InstanceIdentifier
        {
            get { return session.InstanceIdentifier; }
        }

        public SessionKey Key
        {
            get { return session.Key; }
        }

        public ILapCollection LapCollection
        {
            get { return session.LapCollection; }
        }

        public LapCollection Laps
        {
            get { return session.Laps; }
        }

        public IDictionary<string, ParameterBase> ParametersFilteredByRda
        {
            get { return session.ParametersFilteredByRda; }
        }

        public long StartTime
        {
            get { return session.StartTime; }
        }

        public SessionState State
        {
            get { return session.State; }
        }

        public void AddChannelData(uint channelId, long timestamp, int count, byte[] data, bool notifyClient)
        {
            session.AddChannelData(channelId, timestamp, count, data, notifyClient);
        }

        /// <summary>
        /// Same as the overload above with notifyClient set to false.
        /// </summary>
        public void AddChannelData(uint channelId, long timestamp, int count, byte[] data)
        {
            session.AddChannelData(channelId, timestamp, count, data, false);
        }

        public void AddRowData(long timestamp, IList<uint> channelIds, byte[] data, bool notifyClient)
        {
            session.AddRowData(timestamp, channelIds, data, notifyClient);
        }

        /// <summary>
        /// Same as the overload above with notifyClient set to false.
        /// </summary>
        public void AddRowData(long timestamp, IList<uint> channelIds, byte[] data)
        {
            session.AddRowData(timestamp, channelIds, data, false);
        }

        /// <summary>
        /// This overload has no counterpart without notifyClient, so callers must always choose
        /// whether to notify.
        /// </summary>
        public void AddRowData(uint channelId, long[] timestamps, byte[] data, Int32 channelSizeInBytes, bool notifyClient)
        {
            session.AddRowData(channelId, timestamps, data, channelSizeInBytes, notifyClient);
        }

        public ConfigurationSet CreateConfiguration()
        {
            return session.CreateConfiguration();
        }

        public ParameterDataAccessBase CreateParameterDataAccess(string parameterId)
        {
            return session.CreateParameterDataAccess(parameterId);
        }

        public IEnumerable<Event> GetEventData(long startTime, long endTime)
        {
            return session.GetEventData(startTime, endTime);
        }

        public ParameterBase GetParameter(string parameterIdentifier)
        {
            return session.GetParameter(parameterIdentifier);
        }

        public ParameterBase GetParameterOrDefault(string parameterIdentifier)
        {
            return session.GetParameterOrDefault(parameterIdentifier);
        }

        public void RecalculateParameters()
        {
            session.RecalculateParameters();
        }

        /// <summary>
        /// The id is allocated by the session itself, so ids obtained through the proxy and
        /// directly from the session come from one sequence and do not collide.
        /// </summary>
        public uint GetNextChannelIdForInMemoryFunctionChannel()
        {
            return session.GetNextChannelIdForInMemoryFunctionChannel();
        }

        /// <summary>
        /// Like channel ids, event ids come from the session's own sequence and are shared with
        /// direct callers.
        /// </summary>
        public int GetNextEventIdForGeneratedEvents()
        {
            return session.GetNextEventIdForGeneratedEvents();
        }

        public ConfigurationSet CreateTransientConfiguration()
        {
            return session.CreateTransientConfiguration();
        }

        public ParameterBase GetParameterInCombinedSessions(string parameterIdentifier)
        {
            return session.GetParameterInCombinedSessions(parameterIdentifier);
        }

        public void ResetRowData(uint channelId)
        {
            session.ResetRowData(channelId);
        }
    }
}
