using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    /// <summary>
    /// Encapsulates the retrieving and saving of <see cref="EventDefinition"/>
    /// instances using a database.
    /// </summary>
    internal interface IEventDefinitionRepository : ISessionSpecific
    {
        /// <summary>
        /// Adds the specified items to the repository.
        /// </summary>
        /// <param name="items">The items to save.</param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if the specified parameter is null.
        /// </exception>
        void Add(IEnumerable<EventDefinition> items);
    }
}
