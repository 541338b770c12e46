using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Defines members to get access to information about sessions that are part of a composite telemetry collection.
    /// </summary>
    public interface ICompositeSessionInfo : IDisposable
    {
        /// <summary>
        /// The conversions
        /// </summary>
        ReadOnlyCollection<ConversionBase> Conversions { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ICompositeSessionInfo" /> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        bool Enabled { get; set; }

        /// <summary>
        /// Obtains the end time.
        /// </summary>
        long EndTime { get; }

        /// <summary>
        /// The error definitions
        /// </summary>
        ReadOnlyCollection<ErrorDefinition> ErrorDefinitions { get; }

        /// <summary>
        /// The event definitions
        /// </summary>
        ReadOnlyCollection<EventDefinition> EventDefinitions { get; }

        /// <summary>
        /// The events
        /// </summary>
        EventCollection Events { get; }

        /// <summary>
        /// Gets the data items.
        /// </summary>
        /// <value>The items.</value>
        SessionDataItemsCollection<SessionDataItem> Items { get; }

        /// <summary>
        /// Key of the composite session info
        /// </summary>
        SessionKey Key { get; }

        /// <summary>
        /// The laps
        /// </summary>
        ILapCollection Laps { get; }

        /// <summary>
        /// The parameters
        /// </summary>
        ReadOnlyCollection<ParameterBase> Parameters { get; }

        /// <summary>
        /// Gets the session time range.
        /// </summary>
        TimeRange SessionTimeRange { get; }

        /// <summary>
        /// Obtains the start time.
        /// </summary>
        long StartTime { get; }

        /// <summary>
        /// Gets the appropriate Session object.
        /// </summary>
        SessionBase UnderlyingSession { get; }

        /// <summary>
        /// Returns the true of one of the underlying sessions has a parameter with the specified identifier.
        /// </summary>
        /// <param name="parameterIdentifier">The parameter identifier.</param>
        bool ContainsParameter(string parameterIdentifier);

        /// <summary>
        /// Creates a new instance of ParameterDataAccessBase with the specified parameter identifier.
        /// If an instance already exist, the existing one is returned instead of a new instance.
        /// </summary>
        /// <param name="parameterIdentifier">The parameter identifier.</param>
        ParameterDataAccessBase CreateParameterDataAccess(string parameterIdentifier);

        /// <summary>
        /// For lap in underlying session, get the lap containing the specified timestamp.
        /// </summary>
        /// <param name="startTime">The startTime of the lap</param>
        Lap GetLapFromStartTime(long startTime);

        /// <summary>
        /// Loads definitions for the specified parameter identifiers onto the underlying SqlRace sessions.
        /// Only parameter identifiers that have not already been loaded are processed.
        /// </summary>
        /// <param name="parameterIdentifiers">The parameter identifiers.</param>
        void LoadParameters(IEnumerable<string> parameterIdentifiers);
    }
}
