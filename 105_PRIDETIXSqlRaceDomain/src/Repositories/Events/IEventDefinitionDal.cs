using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    /// <summary>
    /// Encapsulates the retrieving and saving of <see cref="EventDefinition"/>
    /// instances using a database.
    /// </summary>
    internal interface IEventDefinitionDal
    {
        /// <summary>
        /// Saves the specified list of items to the repository.
        /// </summary>
        /// <param name="eventDefinitions">The items to save.</param>
        void Add(IEnumerable<EventDefinition> eventDefinitions);

        /// <summary>
        /// Removes a single definition; additions only come in batches through Add.
        /// </summary>
        void Delete(EventDefinition item);

        /// <summary>
        /// Gets the items in the repository matching the specified session identifier.
        /// </summary>
        /// <param name="sessionId">The session id of the required items.</param>
        /// <returns>
        /// A collection of items.
        /// </returns>
        IList<EventDefinition> GetItems(int sessionId);
    }
}
