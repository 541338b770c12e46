using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Data.Events.Interfaces
{
    /// <summary>
    /// The event definitions of the loaded sessions.
    /// </summary>
    public interface IEventDefinitionProvider
    {
        /// <summary>
        /// Raised when the loaded event definitions changed.
        /// </summary>
        event EventHandler EventDefinitionsChanged;

        /// <summary>
        /// Every loaded event definition, by its <see cref="IEventDefinition.EventDefinitionId"/>.
        /// </summary>
        IReadOnlyDictionary<int, IEventDefinition> GetAllEventDefinitions();
    }
}
