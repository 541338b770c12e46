/*
 * Lets a group build each filter item from a name, id, priority, initial not-filtered state and
 * first referencing session.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Events;

namespace ZenteRix.Plugins.FilterDisplay.Common.Interfaces
{
    public interface IFilterItemViewModelFactory
    {
        IFilterItemViewModel Create(
            string filterItemName,
            string filterItemId,
            EventPriority priority,
            bool isNotFiltered,
            CompositeSessionIdentifier compositeSessionId);
    }
}
