/*
 * Builds the concrete FilterItemViewModel, passing every argument through unchanged, so groups
 * depend only on the factory interface and can be given other item implementations.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Events;
using ZenteRix.Plugins.FilterDisplay.Common.Interfaces;

namespace ZenteRix.Plugins.FilterDisplay.Common.ViewModel
{
    public class FilterItemViewModelFactory : IFilterItemViewModelFactory
    {
        public IFilterItemViewModel Create(
            string filterItemName,
            string filterItemId,
            EventPriority priority,
            bool isNotFiltered,
            CompositeSessionIdentifier compositeSessionId)
        {
            return new FilterItemViewModel(filterItemName, filterItemId, priority, isNotFiltered, compositeSessionId);
        }
    }
}
