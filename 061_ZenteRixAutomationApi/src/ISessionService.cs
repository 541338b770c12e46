namespace ZenteRix.Automation.Api
{
    using System.ServiceModel;

    using CoreWCF.Web;

    using ZenteRix.Automation.Api.Enums;
    using ZenteRix.Automation.Api.Faults;
    using ZenteRix.Automation.Api.Models;

    /// <summary>
    /// Interface of ISessionService
    /// </summary>
    [AutomationService("Session")]
    [ServiceContract]
    public interface ISessionService : IAutomationService
    {
        /// <summary>
        /// Adds data to the transient parameter
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="parameterIdentifier">The identifier of the parameter.</param>
        /// <param name="startTime">The time offset of the first data element.</param>
        /// <param name="interval">The delta time between the elements.</param>
        /// <param name="values">The data.</param>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void AddDataToTransientParameter(SessionId sessionId, string parameterIdentifier, long startTime, long interval, double[] values);

        /// <summary>
        /// Adds the detail value to the session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="name">The name that identifies the detail.</param>
        /// <param name="value">The new detail value.</param>
        /// <returns>The SessionDetail.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        SessionDetail AddOrUpdateSessionDetail(SessionId sessionId, string name, string value);

        /// <summary>
        /// Adds a session event to the session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="timestamp">The date and time when the event occurred.</param>
        /// <param name="description">An arbitrary description of the event.</param>
        /// <param name="groupName">The name of the grouping to be used in summary calculations.</param>
        /// <param name="eventPriority">The priority of the event; controls the number of events in the session.</param>
        /// <param name="persist">Indicates whether this session event will be sent on to the server along with the session.</param>
        /// <param name="rawData">The raw numerical data associated with the event.</param>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void AddSessionEvent(SessionId sessionId, long timestamp, string description, string groupName, EventPriority eventPriority, bool persist, double[] rawData);

        /// <summary>
        /// Overrides the time axis associated with the values in the transient parameter.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="parameterIdentifier">The identifier of the parameter.</param>
        /// <param name="timestamps">The timestamp offsets for each value.</param>
        /// <param name="values">The values.</param>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void AddTimeDataToTransientParameter(SessionId sessionId, string parameterIdentifier, long[] timestamps, double[] values);

        /// <summary>
        /// Adds the transient parameter.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="identifier">The identifier of the parameter.</param>
        /// <param name="name">The name.  If empty, the identifier is used.</param>
        /// <param name="description">A description.</param>
        /// <param name="groups">The groups to which the parameter belongs.</param>
        /// <param name="minimum">The nominal min value for the parameter.</param>
        /// <param name="maximum">The nominal max value for the parameter.</param>
        /// <returns>The Parameter.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Parameter AddTransientParameter(SessionId sessionId, string identifier, string name, string description, string[] groups, double minimum, double maximum);

        /// <summary>
        /// Appends the sessions to the composite session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="filePaths">The file paths.</param>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void AppendSessions(SessionId sessionId, string[] filePaths);

        /// <summary>
        /// Appends sql session to the composite session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="connectionStrings">The database connection props.</param>
        /// <param name="keys">The session hash keys on server database.</param>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        void AppendSqlRaceSessions(SessionId sessionId, string[] keys, string[] connectionStrings);

        /// <summary>
        /// Appends sql session with associates to the composite session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="connectionStrings">The database connection props.</param>
        /// <param name="keys">The session hash keys on server database.</param>
        /// <param name="versions">The associate version.</param>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        void AppendSqlRaceSessionsWithAssociates(SessionId sessionId, string[] keys, string[] connectionStrings, long[] versions);

        /// <summary>
        /// Appends the sessions with associates to the composite session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="filePaths">The file paths.</param>
        /// <param name="versions">The associate version.</param>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void AppendSessionsWithAssociates(SessionId sessionId, string[] filePaths, long[] versions);

        /// <summary>
        /// Gets the composite session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <returns>The CompositeSession.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        CompositeSession GetCompositeSession(SessionId sessionId);
        
        /// <summary>
        /// Gets the session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <returns>The Session.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Session GetSession(SessionId sessionId);
        
        /// <summary>
        /// Get's the detail value in the session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="name">The name that identifies the detail.</param>
        /// <returns>The SessionDetail.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        SessionDetail GetSessionDetail(SessionId sessionId, string name);
        
        /// <summary>
        /// Gets all of the details stored in the session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <returns>The SessionDetail[].</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        SessionDetail[] GetSessionDetails(SessionId sessionId);
        
        /// <summary>
        /// Gets the event at the specified id.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="id">The id of the session event.</param>
        /// <returns>The SessionEvent.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        SessionEvent GetSessionEvent(SessionId sessionId, int id);
        
        /// <summary>
        /// Gets the events for the specified session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <returns>The SessionEvent[].</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        SessionEvent[] GetSessionEvents(SessionId sessionId);
        
        /// <summary>
        /// Gets the fastest lap.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <returns>The Lap.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Lap GetSessionFastestLap(SessionId sessionId);
        
        /// <summary>
        /// Gets the specified lap.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="number">The number of the lap to return.</param>
        /// <returns>The Lap.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Lap GetSessionLapByNumber(SessionId sessionId, short number);
        
        /// <summary>
        /// Gets the specified lap.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="lapId">The unique identifier of the lap to return.</param>
        /// <returns>The Lap.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Lap GetSessionLapById(SessionId sessionId, int lapId);
        
        /// <summary>
        /// Gets all of the laps for the specified session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <returns>The Lap[].</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Lap[] GetSessionLaps(SessionId sessionId);
        
        /// <summary>
        /// Gets the specified parameter.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="parameterIdentifier">The identifier of the parameter.</param>
        /// <returns>The Parameter.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Parameter GetSessionParameter(SessionId sessionId, string parameterIdentifier);

        /// <summary>
        /// Gets the specified parameter from its instance id.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="parameterInstanceIdentifier">The unique identifier of the parameter instance in the session.</param>
        /// <returns>The Parameter.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Parameter GetSessionParameterById(SessionId sessionId, ObjectId parameterInstanceIdentifier);

        /// <summary>
        /// Gets the specified parameter.  The index is assumed to be zero-based, with index zero being the first parameter.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="parameterIndex">The index of the parameter.</param>
        /// <returns>The Parameter.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Parameter GetSessionParameterByIndex(SessionId sessionId, int parameterIndex);
        
        /// <summary>
        /// Gets the number of parameters in the session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <returns>An int.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        int GetSessionParameterCount(SessionId sessionId);
        
        /// <summary>
        /// Gets all the parameters for the specified session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <returns>The Parameter[].</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Parameter[] GetSessionParameters(SessionId sessionId);
        
        /// <summary>
        /// Gets the sessions.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <returns>The sessions.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Session[] GetSessions(SessionId sessionId);
        
        /// <summary>
        /// Gets the time base covering the session's full time range.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <returns>The time base.</returns>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        TimeBase GetSessionTimeBase(SessionId sessionId);
        
        /// <summary>
        /// Removes the data from the transient parameter.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="parameterIdentifier">The identifier of the parameter.</param>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RemoveDataFromTransientParameter(SessionId sessionId, string parameterIdentifier);

        /// <summary>
        /// Removes the detail from the collection in the Session.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="name">The name that identifies the detail to remove.</param>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RemoveSessionDetail(SessionId sessionId, string name);

        /// <summary>
        /// Removes the transient parameter.
        /// </summary>
        /// <param name="sessionId">The SessionId identifying the session.</param>
        /// <param name="parameterIdentifier">The transient parameter to remove.</param>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RemoveTransientParameter(SessionId sessionId, string parameterIdentifier);
        
        /// <summary>
        /// Sets the compare offset.
        /// </summary>
        /// <param name="compositeSessionId">The SessionId identifying the Composite Session.</param>
        /// <param name="value">The new compare offset value.</param>
        [OperationContract]
        [FaultContract(typeof(SessionServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetCompareOffset(SessionId compositeSessionId, double value);
    }
}
