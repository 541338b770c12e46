/*
 * Extends the marker item with a caller-supplied flag and, after the base constructor has set the
 * label, rewrites it through RemoveFFromEnd.
 */
using ZenteRix.Api.Core.Data;
using ZenteRix.Api.Data;
using ZenteRix.Plugins.GoTo.Extensions;

namespace ZenteRix.Plugins.GoTo.ViewModels.MarkerItems;

public class GotToLapMarkerItemViewModel : GoToMarkerItemViewModel, IGotoLapMarkerItemViewModel
{
    public GotToLapMarkerItemViewModel(IMarker marker, TimeRange timeBoundaries, bool isFastestLap) : base(
        marker, timeBoundaries)
    {
        IsFastestLap = isFastestLap;
        Label = Label.RemoveFFromEnd();
    }

    public bool IsFastestLap { get; }
}
