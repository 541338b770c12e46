using System;
using System.Reactive.Concurrency;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using System.Collections.Generic;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Zoom;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Api.Data.Sessions;
using System.Linq;

namespace ZenteRix.Plugins.WaveformDisplay.Models.Zoom
{
    /// <summary>
    /// Carries out zoom, pan and zoom undo on the primary session's timebase. It handles recorded,
    /// panning and live sessions differently and remembers the live view width.
    /// </summary>
    internal sealed class TimebasePanAndZoomAssistant
    {
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private readonly IGenericXAxisAssistant genericXAxisAssistant;
        private readonly ISessionValidator sessionValidator;
        private readonly ISignalBus signalBus;
        private readonly IXAxisMappingInstance xAxisMappingInstance;

        private bool isInGenericXAxisMode = false;
        /// <summary>
        /// A value of -1 means not yet set; in generic axis mode it is filled from the session
        /// range on first use.
        /// </summary>
        private double livePrivateTimebaseGenericInterval = -1.0;
        private long livePrivateTimebaseInterval = -1;
        /// <summary>
        /// Fallback generic axis width for when the session's range maps to zero along the axis.
        /// </summary>
        public const double DefaultDistanceInterval = 500.0;

        public TimebasePanAndZoomAssistant(ISessionValidator sessionValidator, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IXAxisMappingInstance xAxisMappingInstance, IGenericXAxisAssistant genericXAxisAssistant, ISignalBus signalBus)
        {
            this.sessionValidator = sessionValidator;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.xAxisMappingInstance = xAxisMappingInstance;
            this.genericXAxisAssistant = genericXAxisAssistant;
            this.signalBus = signalBus;
        }

        public event EventHandler<long> LivePrivateTimebaseIntervalChanged;

        public double LivePrivateTimebaseGenericInterval
        {
            get { return livePrivateTimebaseGenericInterval; }
            set
            {
                // Changes smaller than double.Epsilon count as equal, so repeated sets of the same
                // width do nothing.
                if (Math.Abs(livePrivateTimebaseGenericInterval - value) < double.Epsilon)
                    return;
                livePrivateTimebaseGenericInterval = value;
            }
        }

        public long LivePrivateTimebaseInterval
        {
            get { return livePrivateTimebaseInterval; }
            set
            {
                if (livePrivateTimebaseInterval == value)
                    return;
                livePrivateTimebaseInterval = value;
                // Raised only when the value really changes, so listeners are not sent repeated
                // identical widths.
                LivePrivateTimebaseIntervalChanged?.Invoke(this, livePrivateTimebaseInterval);
            }
        }

        public void SetInGenericXAxisMode(bool inGenericXAxisMode, ICompositeSessionContainerController compositeSessionContainerController)
        {
            isInGenericXAxisMode = inGenericXAxisMode;

            if (!isInGenericXAxisMode)
                return;

            // The generic width is seeded only once: it is kept when already positive, and skipped
            // when there is no primary session.
            if (compositeSessionContainerController.PrimaryCompositeSession == null || LivePrivateTimebaseGenericInterval > 0)
                return;

            var absoluteTimePeriod = genericXAxisAssistant.GetAbsoluteAxisRangeValue(compositeSessionContainerController.PrimaryCompositeSession.Timebase.Start, compositeSessionContainerController.PrimaryCompositeSession.Timebase.End);
            LivePrivateTimebaseGenericInterval = Math.Abs(absoluteTimePeriod) < double.Epsilon ? DefaultDistanceInterval : absoluteTimePeriod;
        }

        internal void PausePanner(ICompositeSessionContainerController compositeSessionContainerController)
        {
            // sometimes a session can be disposed of when this method is actually called, especially with multiple views
            // so this check stops the method from running in that instance
            if (!sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
                return;

            // Panner calls go to the task pool so that they run off the calling thread.
            Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool, compositeSessionContainerController.PausePanner);
        }

        internal void StartPanner(ICompositeSessionContainerController compositeSessionContainerController)
        {
            // sometimes a session can be disposed of when this method is actually called, especially with multiple views
            // so this check stops the method from running in that instance
            if (!sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
                return;

            Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool, () => compositeSessionContainerController.PlayPanner(xAxisMappingInstance));
        }

        internal void StartPannerWithRate(ICompositeSessionContainerController compositeSessionContainerController, IDisplayedAxisAndParameterData boxedTimebaseData, bool inGenericXAxisMode, int currentX, int startX)
        {
            // sometimes a session can be disposed of when this method is actually called, especially with multiple views
            // so this check stops the method from running in that instance
            if (!sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
                return;

            // Pixel columns are turned into nanosecond positions using the shown axis start and
            // the per-pixel interval.
            var endPoint = boxedTimebaseData.XAxisStartNanoValue + (boxedTimebaseData.XAxisNanoInterval * currentX); //lastValue
            var startPoint = boxedTimebaseData.XAxisStartNanoValue + (boxedTimebaseData.XAxisNanoInterval * startX);
            var totalLength = endPoint - startPoint; //nanoSeconds
            // The drag length in seconds, times four, is the playback rate. Dragging left gives a
            // negative length, so the rate is negative.
            var rate = totalLength / 1e9 * 4;

            if (inGenericXAxisMode)
            {
                //dividing by 100 gives approximate real life speed
                rate = rate /100;
            }
            Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool, () => compositeSessionContainerController.PlayPanner(rate, xAxisMappingInstance));
        }

        /// <summary>
        /// Returns the zoom item that was undone, or null after a status message when there is no
        /// zoom history. With allZooms it goes back to the first recorded range and empties the
        /// history; otherwise it goes back one step.
        /// </summary>
        internal ZoomItem UndoZoom(ICompositeSessionContainerController compositeSessionContainerController, bool allZooms)
        {
            var primarySession = compositeSessionContainerController.PrimaryCompositeSession;
            if(!primarySession.CanUndoZoom)
            {
                signalBus.SendStatusMessage(Resources.StatusMessageUndoZoomNoHistory, StatusMessageState.Success);
                return null;
            }

            DataRange newTimebase;
            ZoomItem zoomItemToUndo;

            var zoomHistory = primarySession.ZoomHistory;
            if(allZooms)
            {
                zoomItemToUndo = zoomHistory.First();
                newTimebase = zoomItemToUndo.DataRange;
                zoomHistory.Clear();
            }
            else
            {
                zoomItemToUndo = zoomHistory.Last();
                newTimebase = zoomItemToUndo.DataRange;
                zoomHistory.Remove(zoomItemToUndo);
            }

            // The live state is read now, before the work is queued, so the timebase change uses
            // the state the session had when undo was requested.
            var isLive = compositeSessionContainerController.PrimaryCompositeSession.State == SessionState.Live;
            Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool, () =>
            {
                if (isLive)
                    compositeSessionContainerController.PrimaryCompositeSession.SetTimebase(newTimebase, true);
                else
                    compositeSessionContainerController.PrimaryCompositeSession.SetTimebase(newTimebase, false);
            });

            return zoomItemToUndo;
        }

        /// <summary>
        /// Zooms around the cursor. A live session uses the live path, a panning recorded session
        /// zooms while the panner is paused, and otherwise the current width is centred on the
        /// cursor before the zoom is worked out.
        /// </summary>
        internal void ZoomIn(ICompositeSessionContainerController compositeSessionContainerController, bool isMouseZoom)
        {
            // sometimes a session can be disposed of when this method is actually called, especially with multiple views
            // so this check stops the method from running in that instance
            if (!sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
                return;

            var panning = compositeSessionContainerController.PannerState() == PanningState.ForwardPlayback || compositeSessionContainerController.PannerState() == PanningState.RewindPlayback;

            if (compositeSessionContainerController.PrimaryCompositeSession.State == SessionState.Live)
            {
                ZoomWhilstLive(compositeSessionContainerController, isMouseZoom, panning, true);
            }
            else if (panning)
            {
                ZoomWhilstPanning(compositeSessionContainerController, isMouseZoom, true);
            }
            else
            {
                var session = compositeSessionContainerController.PrimaryCompositeSession;
                var existingCursorTimebase = CalculateTimeBaseAroundCursorCentre(compositeSessionContainerController, session.Timebase);
                var newTimebase = session.CalculateZoomTimebase(existingCursorTimebase.Start, existingCursorTimebase.End, false, false, true);

                Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool, () => session.SetTimebase(newTimebase, false));
            }
        }

        /// <summary>
        /// Records the range shown before the bubble zoom so that UndoZoom can return to it, then
        /// applies the new range.
        /// </summary>
        internal void ZoomIn(ICompositeSessionContainerController compositeSessionContainerController, DataRange existingTimebase, double zoomOffset, double zoomSize, DataRange newTimebase, Guid waveformIdentifier)
        {
            // sometimes a session can be disposed of when this method is actually called, especially with multiple views
            // so this check stops the method from running in that instance
            if (!sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
                return;

            var zoomItem = new ZoomItem() {DataRange = existingTimebase, ZoomOffset = zoomOffset, ZoomSize = zoomSize, OriginatingDisplayIdentifier = waveformIdentifier};
            // History is added on the calling thread before the timebase change is queued, so an
            // undo right after still finds this item.
            compositeSessionContainerController.PrimaryCompositeSession.ZoomHistory.Add(zoomItem);
            Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool, () =>
            {
                compositeSessionContainerController.PrimaryCompositeSession.SetTimebase(newTimebase, compositeSessionContainerController.PrimaryCompositeSession.State == SessionState.Live);

                // for a bubble zoom the caret should always remain in the middle of the screen when the zoom takes place, therefore
                // the caret must be moved to the middle of the zoom data to make sure the same event data is still visible and also under the caret
                var middleOfTimebase = newTimebase.Start + (newTimebase.Length / 2);
                compositeSessionContainerController.PrimaryCompositeSession.SetPoint(middleOfTimebase, true);

            });
        }

        /// <summary>
        /// Mirrors ZoomIn except that the zoom flag passed on is false.
        /// </summary>
        internal void ZoomOut(ICompositeSessionContainerController compositeSessionContainerController, bool isMouseZoom = false, bool alwaysContinueToZoomOutWhileSingleSessionIsLive = false)
        {
            // sometimes a session can be disposed of when this method is actually called, especially with multiple views
            // so this check stops the method from running in that instance
            if (!sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
                return;

            var panning = compositeSessionContainerController.PannerState() == PanningState.ForwardPlayback || compositeSessionContainerController.PannerState() == PanningState.RewindPlayback;

            if (compositeSessionContainerController.PrimaryCompositeSession.State == SessionState.Live)
            {
                // Asked to, a single live session goes on widening its live window while the panner is paused too.
                var continueLive = alwaysContinueToZoomOutWhileSingleSessionIsLive && compositeSessionContainerController.CompositeSessions.Count == 1 && compositeSessionContainerController.PannerState() != PanningState.NoPlayback;
                ZoomWhilstLive(compositeSessionContainerController, isMouseZoom, panning || continueLive, false);
            }
            else if (panning)
            {
                ZoomWhilstPanning(compositeSessionContainerController, isMouseZoom, false);
            }
            else
            {
                var session = compositeSessionContainerController.PrimaryCompositeSession;
                var existingCursorTimebase = CalculateTimeBaseAroundCursorCentre(compositeSessionContainerController, session.Timebase);
                var newTimebase = session.CalculateZoomTimebase(existingCursorTimebase.Start, existingCursorTimebase.End, false, false, false);

                Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool, () => session.SetTimebase(newTimebase, false));
            }
        }

        /// <summary>
        /// Keeps the current width but centres it on the cursor; an odd length loses one nanosecond
        /// in the halving.
        /// </summary>
        private DataRange CalculateTimeBaseAroundCursorCentre(ICompositeSessionContainerController compositeSessionContainerController, IDataRange timebase)
        {
            var cursorPosition = compositeSessionContainerController.PrimaryCompositeSession.Point;
            var length = timebase.Length / 2;

            return new DataRange(cursorPosition - length, cursorPosition + length);
        }

        /// <summary>
        /// Live zoom while panning only updates the stored live width and leaves the session's
        /// timebase alone. When not panning, the timebase is rebuilt around the cursor.
        /// </summary>
        private void ZoomWhilstLive(ICompositeSessionContainerController compositeSessionContainerController, bool isMouseZoom, bool panning, bool zoomIn)
        {
            var session = compositeSessionContainerController.PrimaryCompositeSession;
            if (session == null)
                return;

            if (panning)
            {
                IDataRange newPanningTimebase;

                // if these values have been altered outside of the application UI whilst a live session is still running
                // then the timebase will not zoom as per the timebase generated using these values so the timebase interval needs resetting here
                if (LivePrivateTimebaseInterval > 0)
                {
                    // The stored live width is measured back from the latest data so that the zoom
                    // stays attached to the live end.
                    var start = session.Timebase.End - LivePrivateTimebaseInterval;
                    newPanningTimebase = session.CalculateZoomTimebase(start, session.Timebase.End, isMouseZoom, true, zoomIn);
                }
                else
                {
                    newPanningTimebase = session.CalculateZoomTimebase(isMouseZoom, true, true);
                    // When no width is stored yet, the one just worked out becomes the baseline.
                    if (newPanningTimebase != null)
                        LivePrivateTimebaseInterval = newPanningTimebase.Length;
                }

                if (newPanningTimebase == null)
                    return;

                var validNewPanningTimebase = session.GetValidRange(newPanningTimebase.Start, newPanningTimebase.End, true);

                if(isInGenericXAxisMode)
                {
                    var genericRangeView = genericXAxisAssistant.GetAbsoluteAxisRangeValue(validNewPanningTimebase.Start, validNewPanningTimebase.End);

                    // if the resulting value is 0 or lower then we do not assign the new value to the variable
                    if (genericRangeView <= 0)
                        return;

                    LivePrivateTimebaseGenericInterval = genericRangeView;
                }

                // The stored width is taken from the clamped range, not the requested one, so it
                // matches what can really be shown.
                LivePrivateTimebaseInterval = validNewPanningTimebase.Length;
            }
            else if (compositeSessionContainerController.PannerState() == PanningState.NoPlayback)
            {
                var existingCursorTimebase = CalculateTimeBaseAroundCursorCentre(compositeSessionContainerController, session.Timebase);
                var newTimebase = session.CalculateZoomTimebase(existingCursorTimebase.Start, existingCursorTimebase.End, isMouseZoom, true, zoomIn);
                if (newTimebase == null)
                    return;

                var validNewTimebase = session.GetValidRange(newTimebase.Start, newTimebase.End, true);
                var cursorLength = newTimebase.Length / 2;

                var lowestValue = session.Point - cursorLength;
                var highestValue = session.Point + cursorLength;

                // A second zoom is worked out around the cursor without the live flag. The
                // live-clamped range is used only when this returns null.
                var cursorSessionTimebase = session.CalculateZoomTimebase(lowestValue, highestValue, isMouseZoom, false, zoomIn);
                if (cursorSessionTimebase != null)
                {
                    cursorSessionTimebase = session.GetValidRange(cursorSessionTimebase.Start, cursorSessionTimebase.End, true);
                    session.SetTimebase(cursorSessionTimebase, true);
                }
                else
                {
                    session.SetTimebase(validNewTimebase, true);
                }
            }
        }

        private void ZoomWhilstPanning(ICompositeSessionContainerController compositeSessionContainerController, bool isMouseZoom, bool zoomIn)
        {
            // sometimes a session can be disposed of when this method is actually called, especially with multiple views
            // so this check stops the method from running in that instance
            if (!sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
                return;

            // Pause, re-zoom and resume are done as one queued step so that the panner never runs
            // over a half-applied timebase.
            Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool, () =>
            {
                compositeSessionContainerController.PausePanner();
                var session = compositeSessionContainerController.PrimaryCompositeSession;
                var newPanningTimebase = session.CalculateZoomTimebase(isMouseZoom, true, zoomIn);
                session.SetTimebase(newPanningTimebase, false);
                compositeSessionContainerController.PlayPanner(xAxisMappingInstance);
            });
        }
    }
}
