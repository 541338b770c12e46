using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Groups
{
    /// <summary>
    /// Encapsulates the retrieving and saving of <see cref="ApplicationGroup"/>
    /// instances using a database. Items are cached automatically for
    /// the duration of the session.
    /// </summary>
    internal interface IGroupRepository : ISessionSpecific
    {
        /// <summary>
        /// Saves the specified group to the repository.
        /// </summary>
        /// <param name="item">The group to save.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the specified parameter is null.
        /// </exception>
        void Add(SessionContext sessionContext, ApplicationGroup item);
        /// <summary>
        /// Bulk form of Add, scoped by the same session context.
        /// </summary>
        void Add(SessionContext sessionContext, IEnumerable<ApplicationGroup> items);

        /// <summary>
        /// Applies RDA settings to the groups of the session in context.
        /// </summary>
        void UpdateRDA(SessionContext sessionContext, RdaSettings rdaSettings);
    }
}
