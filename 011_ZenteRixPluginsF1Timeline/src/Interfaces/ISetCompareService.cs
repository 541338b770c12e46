/*
 * Reads and sets the session compare mode for a whole compare set, and each set is keyed by its
 * composite session container identifier.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.F1Timeline.Interfaces
{
    public interface ISetCompareService
    {
        SessionCompareMode GetCurrentCompareMode(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier);
        void SetCompareModeForSet(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, SessionCompareMode compareMode);
    }
}
