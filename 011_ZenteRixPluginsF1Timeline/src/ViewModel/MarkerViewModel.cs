/*
 * Base view model wrapping a marker for a composite session. It exposes the marker's label,
 * description, properties and timestamps, and the timestamp setters write through to the marker.
 * Subclasses override the label, selectability or selection behaviour. Selecting moves the session
 * point to an instant marker, or zooms the timebase to the marker's range and centres the point
 * there.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    public class MarkerViewModel : ViewModelBase, IInterval
    {
        public MarkerViewModel(ICompositeSessionController compositeSession, IMarker marker) : base()
        {
            CompositeSession = compositeSession;
            Marker = marker;
        }

        public ICompositeSessionController CompositeSession { get; }

        protected IMarker Marker { get; set; }

        public virtual bool IsSelectable => true;

        public virtual string Label => Marker.Label;

        public virtual bool HasDescription => !string.IsNullOrWhiteSpace(Description);

        /// <summary>
        /// Returns false, without throwing, when the marker or its property list is null, and also
        /// for an empty list.
        /// </summary>
        public virtual bool HasLabels => Marker?.Properties?.Any() == true;

        public virtual string Description => Marker.Description;

        public virtual long? EndTimestamp
        {
            get => Marker.EndTimestamp;
            set => Marker.EndTimestamp = value;
        }

        public virtual long? StartTimestamp
        {
            get => Marker.StartTimestamp;
            set => Marker.StartTimestamp = value;
        }

        public virtual ImmutableList<IMarkerProperty> Properties => Marker.Properties;
        public Guid MarkerGuid => Marker.MarkerGuid;
        public string MarkerType => Marker.MarkerType;

        public virtual void Update(IMarker marker)
        {
            Marker = marker;
            // The change notification is raised under the name Update; subclasses such as the lap
            // view model raise their own property notifications.
            NotifyPropertyChanged(nameof(Update));
        }

        public virtual void OnSelected()
        {
            // Equal, non-null start and end mark a single instant, so only the point moves.
            // Otherwise a missing end falls back to the composite session's start or end time.
            if (StartTimestamp == EndTimestamp && StartTimestamp != null)
                CompositeSession.SetPoint(StartTimestamp.Value);
            else
            {
                var startTime = StartTimestamp ?? CompositeSession.StartTime;
                var endTime = EndTimestamp ?? CompositeSession.EndTime;
                SelectAndCentreRange(startTime, endTime);
            }
        }

        protected void SelectAndCentreRange(long start, long end)
        {
            // Example: 100 to 301 gives 100 + 201 / 2 = 200 with integer division; the two bounds
            // are never added directly.
            long mid = start + (end - start) / 2;
            CompositeSession.SetTimebase(start, end, true);
            CompositeSession.SetPoint(mid);
        }
    }
}
