using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Conversions
{
    /// <summary>
    /// Encapsulates the retrieving and saving of <see cref="ConversionBase"/>
    /// instances using a database. Items are cached automatically for
    /// the duration of the session.
    /// </summary>
    internal interface IConversionRepository : IItemCollectionRepository<ConversionBase>, ISessionSpecific
    {
        /// <summary>
        /// Populates the specified collection with the conversions that are
        /// stored in the repository.
        /// </summary>
        /// <param name="session">The session to update.</param>
        void PopulateConversions(Session session);
    }
}
