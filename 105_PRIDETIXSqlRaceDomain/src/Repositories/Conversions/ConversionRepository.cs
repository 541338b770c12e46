using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Repositories.Conversions
{
    /// <summary>
    /// Stores and loads a session's conversions, one data access object per conversion type.
    /// </summary>
    internal class ConversionRepository : IConversionRepository
    {
        private const int DefaultBatchSize = 1000;

        public ConversionRepository(SessionContext sessionContext)
        {
            SessionContext = sessionContext;
        }

        private SessionContext SessionContext { get; set; }

        /// <summary>
        /// The input is filtered once per type, so it is enumerated four times. Conversions of any
        /// other type are not saved.
        /// </summary>
        public void Add(IEnumerable<ConversionBase> conversions)
        {
            var formulaConversions = conversions.Where(x => x is FormulaConversion).Select(x => x as FormulaConversion);
            PersistConversions(formulaConversions);
            var textConversions = conversions.Where(x => x is TextConversion).Select(x => x as TextConversion);
            PersistConversions(textConversions);
            var tableConversions = conversions.Where(x => x is TableConversion).Select(x => x as TableConversion);
            PersistConversions(tableConversions);
            var rationalConversions = conversions.Where(x => x is RationalConversion).Select(x => x as RationalConversion);
            PersistConversions(rationalConversions);
        }

        /// <summary>
        /// Writes in batches of DefaultBatchSize rows, reusing one table. For example, 2500
        /// conversions give writes of 1000, 1000 and then 500. An empty input writes nothing.
        /// </summary>
        private void PersistConversions<T>(IEnumerable<T> conversions) where T : ConversionBase
        {
            // Obtain the data access object for the specified type
            var accessObject = DataAccessFactory.GetInstance<IConversionDal<T>>(SessionContext);

            // Determine the sessions minimum version
            var version = new Version(SessionContext.MinimumVersionToRead);

            // Create our temporary data table in which to load our conversions
            using (var dataTable = accessObject.CreateDataTable(DefaultBatchSize, version))
            {
                foreach (var conversion in conversions)
                {
                    // Add the conversion to the data table
                    dataTable.Add(conversion);

                    // Determine if we need to write the data to the database
                    if (dataTable.Rows.Count >= DefaultBatchSize)
                    {
                        // Persist conversions to the database
                        accessObject.Add(dataTable);

                        // Reset the data table
                        dataTable.Rows.Clear();
                    }
                }

                // Persist any remaining conversions
                if (dataTable.Rows.Count > 0)
                {
                    accessObject.Add(dataTable);
                }
            }
        }

        /// <summary>
        /// The loaded list holds formula, rational, table and then text conversions, not the order
        /// used by Add.
        /// </summary>
        public void PopulateConversions(Session session)
        {
            var conversions = new List<ConversionBase>();
            conversions.AddRange(GetConversions<FormulaConversion>(session));
            conversions.AddRange(GetConversions<RationalConversion>(session));
            conversions.AddRange(GetConversions<TableConversion>(session));
            conversions.AddRange(GetConversions<TextConversion>(session));

            session.SetConversions(conversions);
        }

        private IList<ConversionBase> GetConversions<T>(SessionBase session) where T : ConversionBase
        {
            // Convert sessions minimum version to a version object
            Version version = new Version(SessionContext.MinimumVersionToRead);

            // Create a data access object for obtaining the conversion data
            var accessObject = DataAccessFactory.GetInstance<IConversionDal<T>>(session.SessionContext);

            // Obtain all conversions for the specified session
            return accessObject.GetConversions(session.Id, version);
        }
    }
}
