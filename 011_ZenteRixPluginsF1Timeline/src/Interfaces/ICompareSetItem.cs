using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.F1Timeline.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace ZenteRix.Plugins.F1Timeline.Interfaces
{
    /// <summary>
    /// One compare set on the timeline: a group of composite session rows sharing a colour, number
    /// and compare mode. Most members take a session identifier and pass the call on to the
    /// matching row.
    /// </summary>
    internal interface ICompareSetItem : IDisposable
    {
        /// <summary>
        /// When a composite session is removed, it triggers the rearranging of the
        /// primary indexes of the other sessions in the set, reset the primary indexes.
        /// </summary>
        void ResetPrimaryIndex(ICompositeSessionController compositeSessionController);

        /// <summary>
        /// Collapse the set when a composite session is removed.
        /// </summary>
        void CollapseSetOnTimeline();

        /// <summary>
        ///  Clear any selected timebase rectangles
        /// </summary>
        void ClearSelectedTimebaseRectangle();

        /// <summary>
        /// Refresh the displayed offsets in the UI for all CompositeSessionItems in the set
        /// </summary>
        void RefreshDisplayedOffset();

        /// <summary>
        /// Remove a CompositeSessionItem from the set
        /// </summary>
        void RemoveCompositeSessionContainer(CompositeSessionIdentifier compositeSessionId);

        /// <summary>
        /// Update the width of the canvas and session details according to the current
        /// number of composite sessions
        /// </summary>
        /// <param name="newWidth">The new width of the canvas</param>
        void SetCanvasWidth(double newWidth);

        /// <summary>
        /// Set the details of the composite session controller that is added to
        /// a CompositeSessionItem
        /// </summary>
        /// <param name="compositeSession">Composite session</param>
        void SetCompositeSessionDetails(ICompositeSessionController compositeSession);

        /// <summary>
        /// Set the compare mode for the given composite session container
        /// </summary>
        void SetCompareMode(ICompositeSessionContainerController containerController, SessionCompareMode newCompareMode);

        /// <summary>
        /// Update all elements in the CompositeSessionItem based on the width available to the canvas.
        /// </summary>
        /// <param name="newWidth">The canvas width of the CompositeSessionItem</param>
        void SetGlobalDetailsWidth(double newWidth);

        /// <summary>
        /// Set the colour associated with the session for the Session Property dialog
        /// </summary>
        void SetSessionIconColour(CompositeSessionIdentifier compositeSessionIdentifier, Color sessionIconColour);

        /// <summary>
        /// Set the offset for a CompositeSessionItem
        /// </summary>
        void SetSessionOffset(ICompositeSessionController compositeSessionController, double newSessionOffset);

        /// <summary>
        /// Calculate and set which lap the marker belongs to based on the given point 
        /// </summary>
        void SetTimebasePointDetails(CompositeSessionIdentifier compositeSessionIdentifier, double cursorStartPercentage, long point, bool showCursor);

        /// <summary>
        /// Set the timebase details for a session in the set
        /// </summary>
        void SetTimebaseDetails(CompositeSessionIdentifier compositeSessionIdentifier, double timebaseStartPercentage,
            double timebaseEndPercentage, double cursorStartPercentage, long point, bool showCursor);


        /// <summary>
        /// Set the start percentage of each lap relative to the total duration of the session
        /// and calls the method to build lap start percentage information that helps position the lap marker dropdown
        /// </summary>
        /// <param name="lapStartPercentages">a sessionLapPercentualHolder that holds information about the start percentages of the lap as an offset to the tag</param>
        void SetTimebaseDetailsWithLaps(CompositeSessionIdentifier compositeSessionIdentifier, List<LapPercentualInfo> lapStartPercentages, int fastestLapIndex, double timebaseStartPercentage,
            double timebaseEndPercentage, double cursorStartPercentage, long point, bool showCursor);

        /// <summary>
        /// Synchronise markers
        /// </summary>
        void SynchroniseMarkers();

        /// <summary>
        /// Update the session name
        /// </summary>
        /// <param name="compositeSessionIdentifier">unique identifier of the session</param>
        /// <param name="sessionName">the name of the session</param>
        void UpdateSessionName(CompositeSessionIdentifier compositeSessionIdentifier, string sessionName);

        /// <summary>
        /// Update whether the session component is enabled or disabled
        /// </summary>
        /// <param name="sessionIdentifier">The unique identifier of this sub-session</param>
        /// <param name="isEnabled">Able to be enabled or disabled</param>
        void UpdateEnabledState(CompositeSessionIdentifier sessionIdentifier, bool? isEnabled);

        /// <summary>
        /// Update the compositeSessionContainer property details
        /// </summary>
        /// <param name="compositeSessionIdentifier">Unique identifier for the composite session identifier</param>
        /// <param name="sessionName">Display name for the composite session container</param>
        /// <param name="sessionColor">Colour assigned to the composite session container</param>
        /// <param name="enabled">Enabled value</param>
        void UpdateCompositeSessionContainer(CompositeSessionIdentifier compositeSessionIdentifier, string sessionName, AtlasColor sessionColor, bool enabled);

        /// <summary>
        /// Canvas that the rows of the set are arranged on.
        /// </summary>
        Canvas GetCanvas();
        /// <summary>
        /// Number of composite session containers currently in the set; this can change after
        /// RemoveCompositeSessionContainer.
        /// </summary>
        int GetCompositeSessionContainerCount();
        /// <summary>
        /// Display names of the sessions in the set.
        /// </summary>
        List<string> GetCompositeSessionNameDetails();

        /// <summary>
        /// Colour that identifies the whole set, as distinct from the per-session colours.
        /// </summary>
        AtlasColor SetColour { get; set; }
        /// <summary>
        /// Identifier of the set, of the same type that ISetCompareService uses to look up and
        /// store the compare mode.
        /// </summary>
        CompositeSessionContainerIdentifier SetGuid { get; set; }
        /// <summary>
        /// Number shown for the set.
        /// </summary>
        int SetNumber { get; set; }
        /// <summary>
        /// Whether the set is currently shown on the timeline.
        /// </summary>
        bool SetIsOnTimeLine { get; set; }
        /// <summary>
        /// Holds the compare mode choices for the set.
        /// </summary>
        ICompareSetItemViewModel ViewModel { get; }
    }
}
