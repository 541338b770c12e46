/*
 * Timeline marker that, when chosen, selects and centres the span covering the session's timed
 * laps.
 */
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.F1Timeline.Helpers;
using ZenteRix.Plugins.F1Timeline.Properties;

namespace ZenteRix.Plugins.F1Timeline.ViewModel;

public class AllTimedLapsMarkerViewModel : MarkerViewModel
{
    #region Constructors

    public AllTimedLapsMarkerViewModel(
        ICompositeSessionController compositeSession, IMarker marker) :
        base(compositeSession, marker)
    {}

    #endregion

    #region Overrides of MarkerViewModel

    public override void OnSelected()
    {
        // The helper returns the span's start and end through out parameters, and those two values
        // are passed unchanged as the range to select and centre.
        CompositeSessionHelper.CalculateTimedLapsStartAndEndTimes(CompositeSession, out long range1Start, out long range1End);
        SelectAndCentreRange(range1Start, range1End);
    }
    #endregion

    #region Overrides of MarkerViewModel

    public override string Label => Resources.TimedLapsTitle;
    public override string Description => "Select all of the flying laps in the session";

    #endregion
}
