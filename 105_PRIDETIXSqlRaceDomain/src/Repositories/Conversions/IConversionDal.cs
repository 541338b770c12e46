using System.Collections.Generic;
using System.Data;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Repositories.Conversions
{
    /// <summary>
    /// Encapsulates the retrieving and saving of <see cref="ConversionBase"/>
    /// instances using a database.
    /// </summary>
    internal interface IConversionDal<T>
        where T : ConversionBase
    {
        /// <summary>
        /// The table is expected to come from CreateDataTable, so that its columns match the schema
        /// version.
        /// </summary>
        void Add(DataTable conversionTable);
        /// <summary>
        /// The schema version picks which stored layout is read.
        /// </summary>
        IList<ConversionBase> GetConversions(int sessionId, System.Version schemaVersion);
        /// <summary>
        /// The initial capacity is only a sizing hint for the table.
        /// </summary>
        TypedDataTableBase<T> CreateDataTable(int initialCapacity, System.Version schemaVersion);
    }
}
