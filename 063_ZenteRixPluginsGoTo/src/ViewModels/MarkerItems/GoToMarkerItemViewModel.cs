/*
 * Copies a marker's label, times, identity, description, type and properties into read-only values
 * once, at construction. A marker without a start or end timestamp takes the missing value from
 * the supplied time range.
 */
using System;
using ZenteRix.Api.Data;
using ZenteRix.Api.Extensions;
using System.Collections.Immutable;
using ZenteRix.Api.Core.Data;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.GoTo.Extensions;

namespace ZenteRix.Plugins.GoTo.ViewModels.MarkerItems;

public class GoToMarkerItemViewModel : ViewModelBase, IGoToMarkerItemViewModel
{
    internal GoToMarkerItemViewModel(IMarker marker, TimeRange timeBoundaries)
    {
        Label = marker.Label;
        // Example: a marker starting at 200 with no end, in a range of 100 to 500, gets EndTime
        // 500 and Duration 300.
        StartTime = marker.StartTimestamp ?? timeBoundaries.Start;
        EndTime = marker.EndTimestamp ?? timeBoundaries.End;
        MarkerGuid = marker.MarkerGuid;
        Description = marker.Description;
        IsRange = marker.IsOfRangeType();
        MarkerType = marker.MarkerType;
        Duration = EndTime - StartTime;
        Properties = marker.Properties;
    }
    
    public string Description { get; }

    public long EndTime { get; }

    public bool IsRange { get; }

    /// <summary>
    /// Only Label has an init accessor, so the derived lap item can rewrite it in its own
    /// constructor.
    /// </summary>
    public string Label { get; init; }

    public Guid MarkerGuid { get; }

    public long StartTime { get; }

    public string MarkerType { get; }

    public long Duration { get; }
    public ImmutableList<IMarkerProperty> Properties { get; }
}
