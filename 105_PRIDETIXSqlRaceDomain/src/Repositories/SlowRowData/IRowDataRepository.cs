using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.SlowRowData
{
    /// <summary>
    /// Stores and loads the slow row data of a session in segments.
    /// </summary>
    internal interface IRowDataRepository : ISessionSpecific
    {
        /// <summary>
        /// Counters for filestream activity; the property is settable, so they can be swapped.
        /// </summary>
        FilestreamCounters FilestreamCounters { get; set; }

        /// <summary>
        /// Populates the specified row data store with any data 
        /// stored in the repository.
        /// </summary>
        /// <param name="rowDataStore">The row data store to populate.</param>
        void PopulateRowData(IRowDataStore rowDataStore);

        /// <summary>
        /// Add takes new segments, while AddUpdates takes changes to segments already stored.
        /// </summary>
        void Add(IEnumerable<IRowDataSegment> rowDataParts);
        void AddUpdates(IEnumerable<IRowDataSegment> rowDataParts);

        /// <summary>
        /// Populates the data for a slow row data part.
        /// </summary>
        /// <param name="rowDataSegment">The row data part to populate.</param>
        void PopulatePart(IRowDataSegment rowDataSegment);

    }
}
