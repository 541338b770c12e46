/*
 * Factory contract that turns a marker of a session within a composite session into a
 * MarkerViewModel.
 */
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    public interface IMarkerViewModelFactory
    {
        MarkerViewModel Create(ICompositeSessionController compositeSession, ISessionController session, IMarker marker);
    }
}
