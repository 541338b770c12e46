using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.CAN
{
    /// <summary>
    /// CAN frames for one session, grouped by bus id.
    /// </summary>
    internal interface ICanDataRepository : ISessionSpecific, System.IDisposable
    {
        /// <summary>
        /// Returns whether the frame was stored.
        /// </summary>
        bool Add(ushort busId, CanInstance item);

        /// <summary>
        /// Gets can data filtered by bus ID, can id, start time and end time.
        /// </summary>
        IList<CanInstance> GetCanData(ushort busId, uint canId, long startTime, long endTime);

        /// <summary>
        /// Gets can data filtered by bus ID, start time and end time.
        /// </summary>
        IList<CanInstance> GetCanData(ushort busId, long startTime, long endTime);

        /// <summary>
        /// Returns the data between the chosen times.
        /// </summary>
        IList<CanInstance> GetCanData(long startTime, long endTime);

        /// <summary>
        /// Reads from startTime in the given direction, one sample unless more are asked for.
        /// </summary>
        IList<CanInstance> GetCanDataSamples(ushort busId, long startTime, int numberOfSamples = 1, StepDirection direction = StepDirection.Forward);

        void Remove(CanInstance item);
    }
}
