/*
 * Factory contract that builds a compare set's view model from the set's container identifier and
 * the set compare service it is given, which reads and sets compare modes per set.
 */
using System.Collections.Immutable;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.F1Timeline.Interfaces;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    internal interface ICompareSetItemViewModelFactory
    {
        ICompareSetItemViewModel Create(CompositeSessionContainerIdentifier identifier, ISetCompareService setCompareService);
    }
}
