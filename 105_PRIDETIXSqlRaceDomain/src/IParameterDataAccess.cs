using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Defines members to provide access to a SqlRace parameter's data that originate from SqlRace sessions.
    /// </summary>
    public interface IParameterDataAccess : IDisposable
    {
        #region Events

        /// <summary>
        /// Event that occurs when the data in this instance has become invalidated. This event is generally triggered when a does
        /// something that would cause the data to change.
        /// </summary>
        event EventHandler Invalidated;

        #endregion Events

        /// <summary>
        /// Gets the current data retrieval position, represented as a timestamp.
        /// </summary>
        /// <value>The time expressed as SqlRace will represent it.</value>
        long? CurrentTime { get; }

        /// <summary>
        /// Moves the data retrieval position to the specified timestamp.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        void GoTo(long timestamp);

        /// <summary>
        /// Gets the next samples.
        /// </summary>
        /// <param name="numberOfSamples">The number of samples.</param>
        /// <param name="direction">The direction.</param>
        /// <param name="template">List of requested attributes for the DataStatusType[] and long[].</param>
        ParameterValues GetNextSamples(int numberOfSamples, StepDirection direction = StepDirection.Forward, ParameterValuesTemplate template = null);
    }
}
