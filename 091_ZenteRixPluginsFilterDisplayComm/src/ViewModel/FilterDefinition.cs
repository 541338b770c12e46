/*
 * Holds one filter entry's data; a group keys its items by the hash id and gives each item the
 * identifier, description and priority.
 */
using ZenteRix.Api.Data.Events;

namespace ZenteRix.Plugins.FilterDisplay.Common.ViewModel
{
    public class FilterDefinition
    {
        public string DefinitionHashId { get; set; }

        public string DefinitionIdentifier { get; set; }

        public string Description { get; set; }

        public string GroupName { get; set; }

        public EventPriority Priority { get; set; }
    }
}
