using System;
using System.Runtime.InteropServices;

using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    /// <summary>
    /// Session service client interface.
    /// </summary>
	[ComVisible(true)]
	[Guid("0B6E73F8-87E1-43B6-B0A7-134C10B849D1")]
	public interface ISessionServiceClient
	{
        /// <summary>
        /// Returns the details of a session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <returns>The session details.</returns>
        Session GetSession(SessionId sessionId);

        /// <summary>
        /// Returns the details of a session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <returns>The session details.</returns>
        Session[] GetSessions(SessionId sessionId);

        /// <summary>
        /// Gets a composite session.
        /// </summary>
        /// <param name="sessionId">The session ID.</param>
        /// <returns>The composite session.</returns>
        CompositeSession GetCompositeSession(SessionId sessionId);

        /// <summary>
        /// Appends the sessions specified by a set of session identifiers.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session. This will normally resolve to a primary session</param>
        /// <param name="filePaths">The paths to the sessions which need to be appended to primary.</param>
        void AppendSessions(SessionId sessionId, string[] filePaths);

        /// <summary>
        /// Appends the sessions specified by a set of session identifiers.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session. This will normally resolve to a primary session.</param>
        /// <param name="keys">The primary keys of sessions to append.</param>
        /// <param name="connectionStrings">The connection strings of the database(s) the sessions appended.</param>
        void AppendSqlRaceSessions(SessionId sessionId, string[] keys, string[] connectionStrings);        
        
        /// <summary>
        /// Append sessions and version to primary session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session. This will normally resolve to a primary session</param>
        /// <param name="filePaths">The paths to the sessions which to be appended.</param>
        /// <param name="versions">The Session version of the associate session.</param>
        [ComVisible(false)]
        void AppendSessionsWithAssociates(SessionId sessionId, string[] filePaths, long[] versions);

        /// <summary>
        /// Append sessions and version to primary session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session. This will normally resolve to a primary session</param>
        /// <param name="filePaths">The paths to the sessions which to be appended.</param>
        /// <param name="versions">The Session version of the associate session.</param>
        void AppendSessionsWithAssociatesVba(SessionId sessionId, string[] filePaths, int[] versions);

        /// <summary>
        /// Returns the parameters collection of a session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <returns>An array of parameters from the session.</returns>
        Parameter[] GetSessionParameters(SessionId sessionId);

        /// <summary>
        /// Returns the parameter collection index of a session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <returns>Total count of parameter.</returns>
        int GetSessionParameterCount(SessionId sessionId);

        /// <summary>
        /// Returns a parameter of a session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="parameterIndex">A unique index which is used to identify the parameter.</param>
        /// <remarks>It will be throw an error if the value for the 'parameterIndex' field goes out of range of parameter count..</remarks>
        /// <returns>A parameter with the given identifier.</returns>
        Parameter GetSessionParameterByIndex(SessionId sessionId, int parameterIndex);

        /// <summary>
        /// Adds a transient parameter to the session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="identifier">Identification</param>
        /// <param name="name">Name</param>
        /// <param name="description">Description</param>
        /// <param name="groups">Array of groups</param>
        /// <param name="minimum">Minimum value of the data.</param>
        /// <param name="maximum">Maximum value of the data.</param>
        [ComVisible(false)]
        Parameter AddTransientParameter(SessionId sessionId, string identifier, string name, string description, string[] groups, 
            double minimum, double maximum);

        /// <summary>
        /// Adds a transient parameter to the session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="identifier">Identification</param>
        /// <param name="name">Name</param>
        /// <param name="description">Description</param>
        /// <param name="groups">It starts with a semicolon, semicolon delimited, with no spaces; such as ;Group1;Group2.</param>
        /// <param name="minimum">Minimum value of the data.</param>
        /// <param name="maximum">Maximum value of the data.</param>
        Parameter AddTransientParameterVba(SessionId sessionId, string identifier, string name, string description, string groups,
            double minimum, double maximum);

        /// <summary>
        /// Adds the data to transient parameter.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="parameterIdentifier">A string which is used to identify the parameter.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="interval">The time interval.</param>
        /// <param name="values">The parameter samples value.</param>
        /// <remarks>It will raise parameterUpdateEvent, if there is a subscriber for parameterIdentifier</remarks>
        [ComVisible(false)]
        void AddDataToTransientParameter(SessionId sessionId, string parameterIdentifier, long startTime, long interval, double[] values);

        /// <summary>
        /// Adds the data to transient parameter.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="parameterIdentifier">A string which is used to identify the parameter.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="interval">The time interval.</param>
        /// <param name="values">The parameter samples value.</param>
        /// <remarks>It will raise parameterUpdateEvent, if there is a subscriber for parameterIdentifier</remarks>
        void AddDataToTransientParameterVba(SessionId sessionId, string parameterIdentifier, double startTime, double interval, object values);

        /// <summary>
        /// Adds the time data to transient parameter.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="parameterIdentifier">A string which is used to identify the parameter.</param>
        /// <param name="timestamps">The timestamps</param>
        /// <param name="values">The parameter samples value.</param>
        /// <remarks>It will raise parameterUpdateEvent, if there is a subscriber for parameterIdentifier</remarks>
        [ComVisible(false)]
        void AddTimeDataToTransientParameter(SessionId sessionId, string parameterIdentifier, long[] timestamps, double[] values);

        /// <summary>
        /// Adds the time data to transient parameter.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="parameterIdentifier">A string which is used to identify the parameter.</param>
        /// <param name="timestamps">The timestamps</param>
        /// <param name="values">The parameter samples value.</param>
        /// <remarks>It will raise parameterUpdateEvent, if there is a subscriber for parameterIdentifier</remarks>
        void AddTimeDataToTransientParameterVba(SessionId sessionId, string parameterIdentifier, object timestamps, object values);

        /// <summary>
        /// Removes data from transient parameter.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="parameterIdentifier">A string which is used to identify transient parameter</param>
        void RemoveDataFromTransientParameter(SessionId sessionId, string parameterIdentifier);

        /// <summary>
        /// Removes the transient parameter.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="parameterIdentifier">A string which is used to identify transient parameter.</param>
        void RemoveTransientParameter(SessionId sessionId, string parameterIdentifier);

        /// <summary>
        /// Add or update session detail.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="name">Detail name</param>
        /// <param name="value">Detail value</param>
        /// <returns>The updated session detail model</returns>
        SessionDetail AddOrUpdateSessionDetail(SessionId sessionId, string name, string value);

        /// <summary>
        /// Get session detail.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="name">Name of the Session Detail</param>
        /// <remarks>It will be throw an error, if no session detail will be found.</remarks>
        /// <returns>The session detail</returns>
        SessionDetail GetSessionDetail(SessionId sessionId, string name);

        /// <summary>
        /// Get session detail for the given session id.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <returns>Session details</returns>
        SessionDetail[] GetSessionDetails(SessionId sessionId);

        /// <summary>
        /// Remove session detail.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="name">Detail name</param>
        void RemoveSessionDetail(SessionId sessionId, string name);


        /// <summary>
        /// Adds an event to the session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="timestamp">Event timestamp</param>
        /// <param name="description">Description of the event</param>
        /// <param name="groupName">Group name</param>
        /// <param name="eventPriority">The event priority.</param>
        /// <param name="persist">Whether to persist the event</param>
        /// <param name="rawData">Raw data</param>
        [ComVisible(false)]
        void AddSessionEvent(SessionId sessionId, long timestamp, string description, string groupName,
                             EventPriority eventPriority, bool persist, double[] rawData);

        /// <summary>
        /// Adds an event to the session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="timestamp">Event timestamp</param>
        /// <param name="description">Description of the event</param>
        /// <param name="groupName">Group name</param>
        /// <param name="eventPriority">The event priority.</param>
        /// <param name="persist">Whether to persist the event</param>
        /// <param name="rawData">Raw data</param>
        void AddSessionEventVba(SessionId sessionId, double timestamp, string description, string groupName,
                                EventPriority eventPriority, bool persist, object rawData);

        /// <summary>
        /// Gets a session event.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="id">Id</param>
        /// <remarks>It will be throw an error, if no session event will be found.</remarks>
        /// <returns>The session event</returns>
        SessionEvent GetSessionEvent(SessionId sessionId, int id);

        /// <summary>
        /// Gets session events
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <returns>Session events.</returns>
        SessionEvent[] GetSessionEvents(SessionId sessionId);

        /// <summary>
        /// Returns the parameter of a session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="parameterIdentifier">A string which is used to identify the parameter.</param>
        /// <remarks>It will be throw an error, if no parameter will be found with the given parameterIdentifier.</remarks>
        /// <returns>A parameter with the given identifier.</returns>
        Parameter GetSessionParameter(SessionId sessionId, string parameterIdentifier);

        /// <summary>
        /// Returns a parameter with the given parameter instance identifier of a session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="parameterInstanceIdentifier">A unique identifier which is used to identify the parameter.</param>
        /// <remarks>It will be throw an error, if no parameter will be found with the given parameterInstanceIdentifier.</remarks>
        /// <returns>A parameter with the given identifier.</returns>
        Parameter GetSessionParameterById(SessionId sessionId, ObjectId parameterInstanceIdentifier);

        /// <summary>
        /// Get the fastest lap of the session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <remarks>It will be throw an error, if no lap(s) will be found.</remarks>
        /// <returns>A fastest lap.</returns>
        Lap GetSessionFastestLap(SessionId sessionId);

        /// <summary>
        /// Gets the session lap by lap number.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="number">The lap number</param>
        /// <remarks>It will be throw an error, if no lap will be found with the given lap number.</remarks>
        /// <returns>Lap.</returns>
        Lap GetSessionLapByNumber(SessionId sessionId, short number);

        /// <summary>
        /// Get the Lap of the session by Id.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <param name="lapId">Lap Id</param>
        /// <remarks>It will be throw an error, if no lap will be found with the given lap id.</remarks>
        /// <returns>A lap with the given identifier.</returns>
        Lap GetSessionLapById(SessionId sessionId, int lapId);

        /// <summary>
        ///  Gets the laps of the session.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <remarks>It will be throw an error, if no lap(s) will be found.</remarks>
        /// <returns>Laps.</returns>
        Lap[] GetSessionLaps(SessionId sessionId);

        /// <summary>
        /// Gets the sessions time base.
        /// </summary>
        /// <param name="sessionId">A unique identifier which is used to identify the session.</param>
        /// <returns>Session time base.</returns>
        TimeBase GetSessionTimeBase(SessionId sessionId);
	}
}
