using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.F1Timeline.EventArguments;
using ZenteRix.Plugins.F1Timeline.Interfaces;
using ZenteRix.Plugins.F1Timeline.ViewModel;

namespace ZenteRix.Plugins.F1Timeline.CanvasManagerAndItems
{
    /// <summary>
    /// One row of a compare set on the timeline canvas. It is disposable, so whoever removes it
    /// from its set must also dispose it.
    /// </summary>
    internal interface ICompositeSessionItem : IDisposable
    {
        /// <summary>
        /// Unique identifier for the Composite Session Container of this session item
        /// </summary>
        CompositeSessionIdentifier CompositeSessionId { get; set; }

        /// <summary>
        ///  Name of the composite session that is used to display in the UI.
        /// </summary>
        string SessionName { get; set; }
        /// <summary>
        /// View model that carries this row's marker selection and marker synchronisation.
        /// </summary>
        ICompositeSessionItemViewModel ViewModel { get; }

        /// <summary>
        /// Add a new composite session to the session item
        /// </summary>
        /// <param name="compositeSessionId">The unique identifier of this sub-session</param>
        void AddCompositeSession(CompositeSessionIdentifier compositeSessionId);

        /// <summary>
        ///  Clear any selected timebase rectangles
        /// </summary>
        void ClearSelectedTimebaseRectangle();

        /// <summary>
        ///  Find the CompositeSessionContainer controller for this session item
        /// </summary>
        /// <returns>The composite session container controller for that session</returns>
        ICompositeSessionContainerController FindCompositeSessionContainerController();
        /// <summary>
        /// Canvas this row draws its lap markers, cursor and timebase rectangle on.
        /// </summary>
        Canvas GetCanvas();

        /// <summary>
        /// Counterpart to AddCompositeSession, taking the same identifier type.
        /// </summary>
        void RemoveCompositeSession(CompositeSessionIdentifier compositeSessionId);

        /// <summary>
        /// Refresh the offset displayed for the composite session
        /// </summary>
        void RefreshDisplayedOffset();

        /// <summary>
        /// The cursor position is a fraction of the row width, so it holds its place when the row
        /// is resized; showCursor hides it without losing the stored position.
        /// </summary>
        void SetCursorStartPercentage(double cursorStartPercentage, bool showCursor);

        /// <summary>
        /// Calculate and set which lap the marker belongs to based on the given point 
        /// </summary>
        /// <param name="point">The timestamp of a point to determine which lap the timestamp belongs to</param>
        void SetLapMarkerSelectionFromPoint(long point);

        /// <summary>
        /// Set the SelectedLap to the FastestLap
        /// </summary>
        void SetLapMarkerSelectionFromFastestLap();

        /// <summary>
        /// The start and end are percentages of the row width, the same scale as the cursor and lap
        /// start percentages.
        /// </summary>
        void SetSelectedTimebase(double timebaseStartPercentage, double timebaseEndPercentage);

        /// <summary>
        /// Brings the row's lap markers back in line with its composite session.
        /// </summary>
        void SynchroniseMarkers();

        /// <summary>
        /// Set the colour associated with the session for the Session Property dialog
        /// </summary>
        /// <param name="sessionIconColour">the colour for the session Icon</param>
        void SetSessionIconColour(System.Windows.Media.Color sessionIconColour);

        /// <summary>
        /// Set the start percentage of each lap relative to the total duration of the session
        /// </summary>
        /// <param name="lapStartPercentages">a sessionLapPercentualHolder that holds information about the start percentages of the lap as an offset to the tag</param>
        void SetLapStartPercentages(List<LapPercentualInfo> lapStartPercentages, int fastestLapIndex);

        /// <summary>
        /// Sets the composite session details, number of laps as well as the fastest lap information
        /// </summary>
        /// <param name="updatedFastestLap">a lap object containing the details of which is the fastest lap</param>
        void SetCompositeSessionDetails(ILap updatedFastestLap);

        /// <summary>
        /// Update the positions of elements according to the width of the session item
        /// </summary>
        /// <param name="sessionItemWidth">The width of the session</param>
        /// <param name="sessionDetailsStartPositionX">Start X position of the control for session details</param>
        /// <param name="lapsDropDownStartPositionX">Start X position of the control for laps drop down</param>
        /// <param name="showSessionIcon">Visibility of session icon</param>
        void UpdateDisplayPositionOffsets(double sessionItemWidth, double sessionDetailsStartPositionX, 
            double lapsDropDownStartPositionX,  bool showSessionIcon);

        /// <summary>
        /// Update whether the session component is enabled or disabled
        /// </summary>
        /// <param name="isEnabled">Able to be enabled or disabled</param>
        void UpdateEnabledState(bool? isEnabled);

        /// <summary>
        /// Update the offset for the composite session
        /// </summary>
        /// <param name="newOffset"> New offset</param>
        void UpdateSessionOffset(double newOffset);
    }
}
