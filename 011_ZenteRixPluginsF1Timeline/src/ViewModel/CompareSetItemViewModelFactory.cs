/*
 * Builds a new CompareSetItemViewModel on every call, passing the container identifier and compare
 * service through; the view model reads its starting mode from that service.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Plugins.F1Timeline.Interfaces;

namespace ZenteRix.Plugins.F1Timeline.ViewModel;

internal class CompareSetItemViewModelFactory : ICompareSetItemViewModelFactory
{
    #region ICompareSetItemViewModelFactory Implementation

    public ICompareSetItemViewModel Create(CompositeSessionContainerIdentifier identifier, ISetCompareService setCompareService)
    {
        return new CompareSetItemViewModel(identifier, setCompareService);
    }
    #endregion
}
