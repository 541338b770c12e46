/*
 * Wraps a marker in a go-to item view model together with a TimeRange built from the composite
 * session's StartTime and EndTime. Both methods return null when the session is null. The lap
 * variant also passes a flag saying whether the item is the fastest lap.
 */
using ZenteRix.Api.Core.Data;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerItems;

namespace ZenteRix.Plugins.GoTo.Extensions;

internal static class MarkerExtensions
{
    public static IGoToMarkerItemViewModel? ToGoToMarkerItemViewModel(this IMarker marker, ICompositeSessionController compositeSession)
    {
        if (compositeSession is null)
            return null;

        return new GoToMarkerItemViewModel(marker, new TimeRange(compositeSession.StartTime, compositeSession.EndTime));
    }

    public static IGotoLapMarkerItemViewModel? ToGoToLapMarkersViewModel(this IMarker marker, ICompositeSessionController compositeSession, bool fastestLap)
    {
        if (compositeSession is null)
            return null;

        return new GotToLapMarkerItemViewModel(marker, new TimeRange(compositeSession.StartTime, compositeSession.EndTime), fastestLap);
    }
}
