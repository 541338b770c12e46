/*
 * Timeline marker that, when chosen, selects and centres the range from the composite session's
 * start time to its end time.
 */
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.F1Timeline.ViewModel;

public class AllLapsMarkerViewModel : MarkerViewModel
{
    #region Constructors

    public AllLapsMarkerViewModel(
        ICompositeSessionController compositeSession, IMarker marker) :
        base(compositeSession, marker)
    {
    }

    #endregion

    #region Overrides of MarkerViewModel

    public override void OnSelected()
    {
        // Both bounds come straight from CompositeSession, so the selection spans the whole
        // session.
        SelectAndCentreRange(CompositeSession.StartTime, CompositeSession.EndTime);
    }

    #endregion

    #region Overrides of MarkerViewModel

    public override string Label => F1Timeline.Properties.Resources.AllLapsTitle;
    public override string Description => "Select the whole session";

    #endregion
}
