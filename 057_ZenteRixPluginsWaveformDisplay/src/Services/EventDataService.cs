using ZenteRix.Api;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.EventVisibility;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;

namespace ZenteRix.Plugins.WaveformDisplay.Services {
  /// <summary>
  /// Reads filtered session events for the current timebase and feeds them into the display cache.
  /// </summary>
  internal sealed class EventDataService : IEventDataService {
    private readonly IDisplayCache displayCache;
    private readonly IEventFilterService eventFilterService;

    private readonly IEventRetrievalAndVisibility eventRetrievalAndVisibility;

    private readonly IWaveformSceneRenderer renderer;
    private readonly ISessionValidator sessionValidator;
    private readonly ITimebaseValidator timebaseValidator;

    public EventDataService(
      ISessionValidator sessionValidator,
      IEventFilterService eventFilterService,
      IEventRetrievalAndVisibility eventRetrievalAndVisibility,
      ITimebaseValidator timebaseValidator,
      IDisplayCache displayCache,
      IWaveformSceneRenderer renderer) {
      this.sessionValidator = sessionValidator;
      this.eventFilterService = eventFilterService;
      this.eventRetrievalAndVisibility = eventRetrievalAndVisibility;
      this.timebaseValidator = timebaseValidator;
      this.displayCache = displayCache;
      this.renderer = renderer;
    }

    /// <summary>
    /// Nothing is read when indicators are hidden, all events are masked or the timebase is
    /// invalid, so the cache keeps its old contents.
    /// </summary>
    public void RequestEventDataForTimebaseAndUpdateCache(
      ICompositeSessionContainerController compositeSessionContainerController,
      bool inGenericXAxisMode,
      bool isLeftToRight) {
      // Ain't no show.
      if (!eventRetrievalAndVisibility.ShowEventIndicators || eventRetrievalAndVisibility.MaskAll ||
          !timebaseValidator.TimebaseIsValid) {
        return;
      }

      // The first read covers the extended range, which reaches past the visible window so panning
      // shows events already loaded.
      this.ProcessRequestEventDataForTimebaseAndUpdateCache(
        compositeSessionContainerController,
        inGenericXAxisMode,
        false,
        this.timebaseValidator.ExtendedStartTime,
        this.timebaseValidator.ExtendedEndTime);

      // If we're in left-to-right mode, we need a second read. We've got to check it, though, in case it's subsumed by the first read. If it is, skip it!
      if (isLeftToRight && timebaseValidator.LeftToRightRequestData.StartTime < timebaseValidator.LeftToRightRequestData.EndTime && (timebaseValidator.LeftToRightRequestData.StartTime < timebaseValidator.ExtendedStartTime || timebaseValidator.LeftToRightRequestData.EndTime > timebaseValidator.ExtendedEndTime)) {
        // This second read fills the overlay lap events and runs only for a non-empty
        // left-to-right range that starts before or ends after the extended range.
        this.ProcessRequestEventDataForTimebaseAndUpdateCache(
          compositeSessionContainerController,
          inGenericXAxisMode,
          true,
          this.timebaseValidator.LeftToRightRequestData.StartTime,
          this.timebaseValidator.LeftToRightRequestData.EndTime);
      }

      // If we're panning, make sure we show what's currently cached. Doesn't happen if we're not panning!
      if (compositeSessionContainerController.PannerState() == PanningState.Panning) {
        // Redraw from the cache right away while panning; otherwise the display is left to refresh
        // on its own.
        this.renderer.InvalidateTheDisplay(false);
      }
    }

    /// <summary>
    /// The events are read before the display check, so the read happens even when the check then
    /// skips caching.
    /// </summary>
    private void ProcessRequestEventDataForTimebaseAndUpdateCache(
      ICompositeSessionContainerController compositeSessionContainerController,
      bool inGenericXAxisMode,
      bool isOverlayLapEvents,
      long startTime,
      long endTime) {
      // Read out the events!
      var events = eventFilterService.GetFilteredEventsForCompositeSession(timebaseValidator.CompositeSessionKey, startTime, endTime);
      // Stop here when the display should not process this controller, leaving the cache
      // unchanged.
      if (!sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController)) {
        return;
      }

      // We want to cache the boxed event data.
      this.displayCache.BuildBoxedEventData(
        compositeSessionContainerController.PrimaryCompositeSession,
        inGenericXAxisMode,
        events,
        isOverlayLapEvents);
    }
  }
}
