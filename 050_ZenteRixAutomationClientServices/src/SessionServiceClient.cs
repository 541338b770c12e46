/*
 * Reads and edits sessions for COM and .NET callers: details, events, laps, parameters, transient
 * parameters, and appending further session files. Each method forwards to AutomationService,
 * which is inherited from the base class with ISessionService as the contract. As in
 * ParameterDataAccessServiceClient, the Vba methods accept types VBA can pass, such as double
 * times, an object holding an array, or a semicolon-separated string. They convert these to the
 * long, long[], double[] and string[] arguments the service takes. Conversion failures surface as
 * exceptions from the casts.
 */
using System;
using ZenteRix.Automation.Api;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services.Interface;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Client.Services
{
    /// <summary>
    /// Provides the actual implementation of the <see cref="SessionServiceClient"/>.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISessionServiceClient))]
    [ProgId("ATLAS10.SessionServiceClient")]
    [Guid("AB3155AD-EA5A-41FB-AAAB-A5FEB192338D")]
    public sealed class SessionServiceClient : AutomationServiceClientNoCallbackBase<SessionServiceClient, ISessionService>, ISessionServiceClient
    {
        public CompositeSession GetCompositeSession(SessionId sessionId)
        {
            return AutomationService.GetCompositeSession(sessionId);
        }
        public Session GetSession(SessionId sessionId)
        {
            return AutomationService.GetSession(sessionId);
        }
        public SessionDetail GetSessionDetail(SessionId sessionId, string name)
        {
            return AutomationService.GetSessionDetail(sessionId, name);
        }
        public SessionDetail[] GetSessionDetails(SessionId sessionId)
        {
            return AutomationService.GetSessionDetails(sessionId);
        }
        /// <summary>
        /// Picks one event by its int id; GetSessionEvents returns the whole list.
        /// </summary>
        public SessionEvent GetSessionEvent(SessionId sessionId, int id)
        {
            return AutomationService.GetSessionEvent(sessionId, id);
        }
        public SessionEvent[] GetSessionEvents(SessionId sessionId)
        {
            return AutomationService.GetSessionEvents(sessionId);
        }
        public Lap GetSessionFastestLap(SessionId sessionId)
        {
            return AutomationService.GetSessionFastestLap(sessionId);
        }
        /// <summary>
        /// Looks a lap up by its int id, whereas GetSessionLapByNumber takes a short lap number.
        /// </summary>
        public Lap GetSessionLapById(SessionId sessionId, int lapId)
        {
            return AutomationService.GetSessionLapById(sessionId, lapId);
        }
        public Lap GetSessionLapByNumber(SessionId sessionId, short number)
        {
            return AutomationService.GetSessionLapByNumber(sessionId, number);
        }
        public Lap[] GetSessionLaps(SessionId sessionId)
        {
            return AutomationService.GetSessionLaps(sessionId);
        }
        public Parameter GetSessionParameter(SessionId sessionId, string parameterIdentifier)
        {
            return AutomationService.GetSessionParameter(sessionId, parameterIdentifier);
        }
        /// <summary>
        /// Three lookups address a parameter differently: string identifier, instance ObjectId, or
        /// int index.
        /// </summary>
        public Parameter GetSessionParameterById(SessionId sessionId, ObjectId parameterInstanceIdentifier)
        {
            return AutomationService.GetSessionParameterById(sessionId, parameterInstanceIdentifier);
        }
        public Parameter GetSessionParameterByIndex(SessionId sessionId, int parameterIndex)
        {
            return AutomationService.GetSessionParameterByIndex(sessionId, parameterIndex);
        }
        /// <summary>
        /// Together with GetSessionParameterByIndex this lets a caller walk the parameters one call
        /// at a time instead of fetching the whole array.
        /// </summary>
        public int GetSessionParameterCount(SessionId sessionId)
        {
            return AutomationService.GetSessionParameterCount(sessionId);
        }
        public Parameter[] GetSessionParameters(SessionId sessionId)
        {
            return AutomationService.GetSessionParameters(sessionId);
        }
        /// <summary>
        /// Takes a single SessionId yet returns an array of Session objects from the service.
        /// </summary>
        public Session[] GetSessions(SessionId sessionId)
        {
            return AutomationService.GetSessions(sessionId);
        }
        public TimeBase GetSessionTimeBase(SessionId sessionId)
        {
            return AutomationService.GetSessionTimeBase(sessionId);
        }
        /// <summary>
        /// Takes one start time and one interval for the whole values array, unlike
        /// AddTimeDataToTransientParameter, which takes a timestamp per value.
        /// </summary>
        public void AddDataToTransientParameter(SessionId sessionId, string parameterIdentifier, long startTime, long interval, double[] values)
        {
            AutomationService.AddDataToTransientParameter(sessionId, parameterIdentifier, startTime, interval, values);
        }
        /// <summary>
        /// The cast throws InvalidCastException unless values holds a double[]; a null object
        /// becomes a null array and is forwarded as such.
        /// </summary>
        public void AddDataToTransientParameterVba(SessionId sessionId, string parameterIdentifier, double startTime, double interval, object values)
        {
            double[] valuesArray = (double[])values;
            // Both times truncate: a startTime of 100.8 and an interval of 2.5 are sent as 100 and
            // 2.
            AutomationService.AddDataToTransientParameter(sessionId, parameterIdentifier, (long)startTime, (long)interval, valuesArray);
        }
        /// <summary>
        /// Keyed by name, so calling it again with the same name targets the same detail rather
        /// than adding a second one.
        /// </summary>
        public SessionDetail AddOrUpdateSessionDetail(SessionId sessionId, string name, string value)
        {
            return AutomationService.AddOrUpdateSessionDetail(sessionId, name, value);
        }
        public void AddSessionEvent(SessionId sessionId, long timestamp, string description, string groupName, EventPriority eventPriority, bool persist, double[] rawData)
        {
            AutomationService.AddSessionEvent(sessionId, timestamp, description, groupName, eventPriority, persist, rawData);
        }
        /// <summary>
        /// rawData must hold a double[] or the cast throws; timestamp truncates, so 12.9 is sent as
        /// 12.
        /// </summary>
        public void AddSessionEventVba(SessionId sessionId, double timestamp, string description, string groupName, EventPriority eventPriority, bool persist, object rawData)
        {
            double[] dataArray = (double[])rawData;
            AutomationService.AddSessionEvent(sessionId, (long)timestamp, description, groupName, eventPriority, persist, dataArray);
        }
        public void AddTimeDataToTransientParameter(SessionId sessionId, string parameterIdentifier, long[] timestamps, double[] values)
        {
            AutomationService.AddTimeDataToTransientParameter(sessionId, parameterIdentifier, timestamps, values);
        }
        /// <summary>
        /// The timestamps object must hold a double[]; ConvertAll then truncates each element, so
        /// {100.0, 250.7} becomes {100, 250}.
        /// </summary>
        public void AddTimeDataToTransientParameterVba(SessionId sessionId, string parameterIdentifier, object timestamps, object values)
        {
            // A null timestamps makes Array.ConvertAll throw ArgumentNullException before the
            // service is called.
            long[] timestampArray = Array.ConvertAll((double[])timestamps, input => (long)input);
            double[] valuesArray = (double[])values;
            AutomationService.AddTimeDataToTransientParameter(sessionId, parameterIdentifier, timestampArray, valuesArray);
        }
        public Parameter AddTransientParameter(SessionId sessionId, string identifier, string name, string description, string[] groups, double minimum, double maximum)
        {
            return AutomationService.AddTransientParameter(sessionId, identifier, name, description, groups, minimum, maximum);
        }
        /// <summary>
        /// The groups string is split on ';'. "A;B" becomes ["A","B"], "A;;B" keeps an empty middle
        /// entry, and "" becomes one empty string.
        /// </summary>
        public Parameter AddTransientParameterVba(SessionId sessionId, string identifier, string name, string description, string groups, double minimum, double maximum)
        {
            string[] groupArray = groups.Split(';');
            return AutomationService.AddTransientParameter(sessionId, identifier, name, description, groupArray, minimum, maximum);
        }
        public void AppendSessions(SessionId sessionId, string[] filePaths)
        {
            AutomationService.AppendSessions(sessionId, filePaths);
        }
        /// <summary>
        /// keys and connectionStrings are forwarded as two separate arrays with no length check
        /// here.
        /// </summary>
        public void AppendSqlRaceSessions(SessionId sessionId, string[] keys, string[] connectionStrings)
        {
            AutomationService.AppendSqlRaceSessions(sessionId, keys, connectionStrings);
        }
        public void AppendSessionsWithAssociates(SessionId sessionId, string[] filePaths, long[] versions)
        {
            AutomationService.AppendSessionsWithAssociates(sessionId, filePaths, versions);
        }
        /// <summary>
        /// Each int version widens exactly to long; a null versions array makes ConvertAll throw
        /// ArgumentNullException.
        /// </summary>
        public void AppendSessionsWithAssociatesVba(SessionId sessionId, string[] filePaths, int[] versions)
        {
            long[] versionArray = Array.ConvertAll(versions, input => (long)input);
            AutomationService.AppendSessionsWithAssociates(sessionId, filePaths, versionArray);
        }
        /// <summary>
        /// Clears the parameter's data only, whereas RemoveTransientParameter removes the parameter
        /// itself.
        /// </summary>
        public void RemoveDataFromTransientParameter(SessionId sessionId, string parameterIdentifier)
        {
            AutomationService.RemoveDataFromTransientParameter(sessionId, parameterIdentifier);
        }
        public void RemoveSessionDetail(SessionId sessionId, string name)
        {
            AutomationService.RemoveSessionDetail(sessionId, name);
        }
        public void RemoveTransientParameter(SessionId sessionId, string parameterIdentifier)
        {
            AutomationService.RemoveTransientParameter(sessionId, parameterIdentifier);
        }
    }
}
