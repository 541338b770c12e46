/*
 * Turns an IMarker into a read-only snapshot for the editor, filling missing timestamps from the
 * given time boundaries.
 */
using System;
using System.Collections.Immutable;

using ZenteRix.Api.Data;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.MarkersEditor.Interfaces;

using Timebase = ZenteRix.Api.Core.Data.TimeRange;

namespace ZenteRix.Plugins.MarkersEditor.ViewModels
{
    public class MarkerItemViewModel : ViewModelBase, IMarkerItemViewModel
    {
        /// <summary>
        /// A missing start or end is replaced by the boundary value, and Duration uses the
        /// substituted values. Example: start 100, no end and boundaries 0..1000 give EndTime 1000,
        /// Duration 900 and IsRange false, because a range needs a real end that differs from its
        /// start.
        /// </summary>
        public MarkerItemViewModel(IMarker marker, Timebase timeBoundaries)
        {
            Label = marker.Label;
            StartTime = marker.StartTimestamp ?? timeBoundaries.Start;
            EndTime = marker.EndTimestamp ?? timeBoundaries.End;
            MarkerGuid = marker.MarkerGuid;
            Description = marker.Description;
            IsRange = marker.EndTimestamp != null && StartTime != EndTime;
            MarkerType = marker.MarkerType;
            Duration = EndTime - StartTime;
            IsTransient = marker.IsTransient;
            Properties = marker.Properties;
        }
        public string Description { get; }

        public long EndTime { get; }

        public bool IsRange { get; }

        public string Label { get; }

        public Guid MarkerGuid { get; }

        public long StartTime { get;}

        public string MarkerType { get; }
        
        public long Duration { get; }
        
        public bool IsTransient { get; }
        
        public ImmutableList<IMarkerProperty> Properties { get; }
    }
}
