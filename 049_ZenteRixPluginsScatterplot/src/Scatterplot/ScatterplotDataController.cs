/*
 * Feeds scatterplot display sets with data by turning refresh requests into asynchronous
 * parameter-set data requests. Every public setter and RequestDataRefresh only enqueues a signal.
 * Update drains the queue, applies any pending shutdown change, then, while the throttler allows,
 * sends a request for the latest stored timebase. A single outstanding request is tracked by a
 * task Guid, and refresh requests that arrive while it is in flight are re-enqueued rather than
 * sent. Completion events from the parameter set provider come back as signals that clear the
 * tracked Guid, which lets the next request through.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Extensions;
using ZenteRix.Platform;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Signals;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    /// <summary>
    /// The host drives this class through Update. After construction, setters and event handlers
    /// only enqueue signals, so fields change inside Update's signal processing or in the request
    /// steps that follow it.
    /// </summary>
    internal sealed class ScatterplotDataController : IScatterplotDataController, IUpdateable
    {
        /// <summary>
        /// Public constant naming the same 16 option that DataRefreshUpdateInterval is built from.
        /// </summary>
        public const Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz DataRequestsMaximumUpdateRateInHz = Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz._16;

        /// <summary>
        /// Interval the throttler is constructed with. OnMaxUpdateRateChangedSignal can later
        /// replace the throttler's maximum update interval.
        /// </summary>
        private static readonly TimeSpan DataRefreshUpdateInterval = Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz._16.ConvertToTimeSpan();

        private readonly IScatterplotDisplaySetProvider displaySetProvider;

        private readonly IParameterSetControllerLinkCollectionFactory parameterSetControllerLinkCollectionFactory;
        private readonly IParameterSetProvider parameterSetProvider;

        /// <summary>
        /// Every state change passes through this queue, so fields are read and written only when
        /// Update calls ProcessSignals.
        /// </summary>
        private readonly SignalQueue signalQueue;

        private ICompositeSessionContainerController compositeSessionContainer;
        /// <summary>
        /// Guid of the last request sent and still awaited. Guid.Empty means nothing is outstanding
        /// and a new request may be sent. It is cleared by a matching completion, by shutdown, by a
        /// container change or by a data-point mode change.
        /// </summary>
        private Guid currentDataRefreshTaskId;
        private ScatterplotDataPointMode dataPointMode;
        private TimeSpan dataRequestsMaximumUpdateInterval;
        /// <summary>
        /// Gates the request loop in Update. It is given DataRefreshUpdateInterval for both of its
        /// interval arguments.
        /// </summary>
        private readonly WallClockThrottler dataRequestThrottler = new(ScatterplotDataController.DataRefreshUpdateInterval, ScatterplotDataController.DataRefreshUpdateInterval, true);
        private double fixedFrequencyHertz;
        private int fixedSampleCount;
        private bool isLive;
        /// <summary>
        /// Starts true, so no requests are generated until an Update has processed IsShutdown =
        /// false.
        /// </summary>
        private bool isShutdown = true;
        /// <summary>
        /// Latest timebase asked for and not yet served. A newer request overwrites an older one,
        /// and null means nothing is pending.
        /// </summary>
        private IDataRange mostRecentRefreshTimebase;
        /// <summary>
        /// Last IsShutdownChanged signal seen during the current ProcessSignals pass. Update
        /// applies it and clears it right after the queue is drained.
        /// </summary>
        private IsShutdownChanged shutdownPendingSignal;

        public ScatterplotDataController(IScatterplotDisplaySetProvider displaySetProvider, IParameterSetProvider parameterSetProvider, IParameterSetControllerLinkCollectionFactory parameterSetControllerLinkCollectionFactory)
        {
            this.displaySetProvider = displaySetProvider;

            this.parameterSetProvider = parameterSetProvider;
            this.parameterSetControllerLinkCollectionFactory = parameterSetControllerLinkCollectionFactory;

            this.signalQueue = new SignalQueue();
            this.currentDataRefreshTaskId = Guid.Empty;

            // These handlers run when Update calls ProcessSignals, not at the moment a signal is
            // enqueued.
            this.signalQueue.AddSignalProcessor<CompositeSessionContainerChanged>(SignalIds.CompositeSessionContainerChangedId, this.OnCompositeSessionContainerChangedSignal);
            this.signalQueue.AddSignalProcessor<DataPointModeChanged>(SignalIds.DataPointModeChangedId, this.OnDataPointModeChangedSignal);
            this.signalQueue.AddSignalProcessor<FixedFrequencyHertzChanged>(SignalIds.FixedFrequencyHertzChangedId, this.OnFixedFrequencyHertzSignal);
            this.signalQueue.AddSignalProcessor<FixedSampleCountChanged>(SignalIds.FixedSampleCountChangedId, this.OnFixedSampleCountChangedSignal);
            this.signalQueue.AddSignalProcessor<MaximumUpdateIntervalChanged>(SignalIds.MaximumUpdateIntervalChangedId, this.OnMaxUpdateRateChangedSignal);
            this.signalQueue.AddSignalProcessor<RequestScatterplotDataRefresh>(SignalIds.RequestScatterplotDataRefreshId, this.OnRequestScatterplotDataRefreshSignal);
            this.signalQueue.AddSignalProcessor<LinkedParameterDataRefreshCompleted>(SignalIds.LinkedParameterDataRefreshCompletedId, this.OnLinkedParameterDataRefreshCompletedSignal);
            this.signalQueue.AddSignalProcessor<IsLiveChanged>(SignalIds.IsLiveChangedId, this.OnIsLiveChangedSignal);
            this.signalQueue.AddSignalProcessor<IsShutdownChanged>(SignalIds.IsShutdownChangedId, this.OnIsShutdownChangedSignal);

            // Both completion events become the same signal, because either kind of request is
            // identified only by the task Guid carried back in UserState.
            this.parameterSetProvider.RefreshLinkedParameterDataCompleted += this.OnRefreshLinkedParameterDataCompleted;
            this.parameterSetProvider.RefreshLinkedParameterSampleDataCompleted += this.OnRefreshLinkedParameterSampleDataCompleted;
        }

        /// <summary>
        /// As with the other setters, a new value shows up in the getter only after the next Update
        /// has processed the queued signal.
        /// </summary>
        public ICompositeSessionContainerController CompositeSessionContainer
        {
            get { return this.compositeSessionContainer; }
            set { this.signalQueue.Enqueue(new CompositeSessionContainerChanged(value)); }
        }

        public ScatterplotDataPointMode DataPointMode
        {
            get { return this.dataPointMode; }
            set { this.signalQueue.Enqueue(new DataPointModeChanged(value)); }
        }

        public TimeSpan DataRequestsMaximumUpdateInterval
        {
            get { return this.dataRequestsMaximumUpdateInterval; }
            set { this.signalQueue.Enqueue(new MaximumUpdateIntervalChanged(value)); }
        }

        public double FixedFrequencyHertz
        {
            get { return this.fixedFrequencyHertz; }
            set { this.signalQueue.Enqueue(new FixedFrequencyHertzChanged(value)); }
        }

        public int FixedSampleCount
        {
            get { return this.fixedSampleCount; }
            set { this.signalQueue.Enqueue(new FixedSampleCountChanged(value)); }
        }

        public bool IsShutdown
        {
            get { return this.isShutdown; }
            set { this.signalQueue.Enqueue(new IsShutdownChanged(value)); }
        }

        public void RequestDataRefresh(IDataRange timebase)
        {
            // Signals are processed in order, so this timebase is recorded after any setter
            // changes that were queued before it.
            this.signalQueue.Enqueue(new RequestScatterplotDataRefresh(timebase));
        }

        public void Update(TimeSpan elapsedTime)
        {
            // Draining first puts property changes, completions and new timebases that arrived
            // since the last call in place before shutdown and requests are handled.
            this.signalQueue.ProcessSignals();

            // Check for pending shutdown changes. Might receive multiple changes.
            if (this.shutdownPendingSignal is not null)
            {
                // Only a real transition acts. Entering shutdown forgets the outstanding task and
                // sets each display set's result to null. Leaving shutdown needs nothing here,
                // because the request loop below then runs.
                if (this.shutdownPendingSignal.IsShutdown != this.isShutdown)
                {
                    this.isShutdown = this.shutdownPendingSignal.IsShutdown;
                    if (this.isShutdown)
                    {
                        this.currentDataRefreshTaskId = Guid.Empty;
                        foreach (var displaySet in this.displaySetProvider.DisplaySets)
                        {
                            displaySet.SetDataResult(null);
                        }
                    }
                }
                this.shutdownPendingSignal = null;
            }

            // While shut down, a stored timebase stays in the field and is served once shutdown is
            // lifted.
            if (this.isShutdown)
            {
                return;
            }

            // Each pass reads the stored timebase. After a request is sent the field is null, so
            // later passes find nothing until a new request signal is processed.
            while (this.dataRequestThrottler.CanUpdate)
            {
                // See if we've received any data refresh requests.
                var temp = this.mostRecentRefreshTimebase;
                if (temp is not null)
                {
                    // If we have an in progress data refresh, re-enqueue the signal and we'll continue processing when it's finished.
                    if (this.currentDataRefreshTaskId != Guid.Empty || this.CompositeSessionContainer is null)
                    {
                        // The field is not cleared on this path, so the timebase stays stored
                        // while the re-enqueued copy waits in the queue.
                        this.signalQueue.Enqueue(new RequestScatterplotDataRefresh(temp));
                    }
                    else
                    {
                        // The container is non-null here, and GenerateDataRequests relies on that
                        // when it reads the container's Key.
                        this.GenerateDataRequests(temp);
                        this.mostRecentRefreshTimebase = null;
                    }
                }
            }
        }

        private void GenerateDataRequests(IDataRange timebase)
        {
            // This Guid is passed to the provider and later compared with the Guid cast from
            // UserState on completion, which is how completions are matched to this request.
            Guid taskId = Guid.NewGuid();
            // Modes that pick a data-point parameter use linked sample data. The remaining modes
            // build an evenly spaced timebase in the else branch.
            if ((this.DataPointMode == ScatterplotDataPointMode.TimestampOnly) || (this.DataPointMode == ScatterplotDataPointMode.XParameter) || (this.DataPointMode == ScatterplotDataPointMode.YParameter) || (this.DataPointMode == ScatterplotDataPointMode.ZParameter))
            {
                // Data Refresh Request
                var displaySetDataResults = new Dictionary<Guid, IBatchSampleDataResultContainer>();

                // Only display sets that pass the scatterplot configuration check receive results.
                // Each such display set serves as its own result container, keyed by instance id.
                foreach (var displaySet in this.displaySetProvider.DisplaySets)
                {
                    if (displaySet.HasParametersCorrectlyConfiguredForScatterplot())
                    {
                        displaySetDataResults[displaySet.InstanceIdentifier] = displaySet;
                    }
                }

                var parameterSetLinkedItems = new Dictionary<Guid, IParameterSetControllerLinkCollection>();
                // Link collections are grouped by the parameter set that owns each display set's
                // data-point parameter, so display sets sharing that set share one collection.
                // This loop visits every display set, and one with no data-point parameter or no
                // parent set adds nothing.
                foreach (var displaySet in this.displaySetProvider.DisplaySets)
                {
                    var dataPointParameter = this.displaySetProvider.GetDisplaySetParameterForDataPointMode(displaySet.InstanceIdentifier, this.DataPointMode);
                    if (dataPointParameter is not null)
                    {
                        var dataPointParameterSetController = this.parameterSetProvider.GetParentParameterSetController(dataPointParameter);
                        if (dataPointParameterSetController is not null)
                        {
                            IParameterSetControllerLinkCollection parameterSetLinkedItem;
                            if (!parameterSetLinkedItems.TryGetValue(dataPointParameterSetController.InstanceIdentifier, out parameterSetLinkedItem))
                            {
                                parameterSetLinkedItem = this.parameterSetControllerLinkCollectionFactory.Create(dataPointParameterSetController);
                                parameterSetLinkedItems[dataPointParameterSetController.InstanceIdentifier] = parameterSetLinkedItem;
                            }

                            foreach (var parameterController in displaySet.ParameterControllers)
                            {
                                // The reference comparison skips the data-point parameter itself,
                                // so only the parent sets of the display set's other parameters
                                // are linked.
                                if (!object.ReferenceEquals(parameterController, dataPointParameter))
                                {
                                    var parameterSetController = this.parameterSetProvider.GetParentParameterSetController(parameterController);
                                    if (parameterSetController is not null)
                                    {
                                        parameterSetLinkedItem.AddLinkedItem(parameterSetController);
                                    }
                                }
                            }
                        }
                    }
                }

                this.parameterSetProvider.RefreshLinkedParameterSampleDataAsync(timebase, parameterSetLinkedItems, displaySetDataResults, this.CompositeSessionContainer.Key, this.isLive, taskId);
            }
            else
            {
                int numSamples;
                // FixedFrequency derives the sample count from the timebase length. Any other mode
                // reaching this branch uses FixedSampleCount directly.
                if (this.DataPointMode == ScatterplotDataPointMode.FixedFrequency)
                {
                    if (ExtendedMath.Is(this.FixedFrequencyHertz, 0))
                    {
                        // Returning here leaves the task Guid unchanged. Update clears the stored
                        // timebase after this call, so the request is dropped.
                        return;
                    }

                    // Length is in nanoseconds, so 2,000,000,000 ns at 10 Hz gives 2e9 × 10 / 1e9
                    // = 20 samples, rounded to the nearest whole number.
                    numSamples = (Int32)Math.Round((timebase.Length) * ((this.FixedFrequencyHertz) / 1000000000));
                }
                else
                {
                    if (this.FixedSampleCount <= 0)
                    {
                        return;
                    }

                    numSamples = this.FixedSampleCount;
                }

                // Make sure there are at lest 2 samples
                if (numSamples < 2)
                {
                    numSamples = 2;
                }

                // For example, 1,000,000,000 ns and 5 samples gives a 250,000,000 ns period. If
                // Length is smaller than numSamples - 1, the period is held at 1 ns so the
                // divisions below stay valid.
                long periodNanos = Math.Max(1L, timebase.Length / (numSamples - 1));

                // Start and end are rounded down to multiples of the period, so refreshes with the
                // same period fall on one grid. With a 250,000,000 ns period, a start of
                // 1,100,000,000 becomes 1,000,000,000.
                long newStart = (timebase.Start / periodNanos) * periodNanos;
                long newEnd = (timebase.End / periodNanos) * periodNanos;

                var newTimebase = new DataRange(newStart, newEnd);
                var displaySetDataResults = new Dictionary<Guid, IBatchSampleDataResultContainer>();
                var displaySetSamples = new Dictionary<Guid, Int32>();
                // Null entries are filtered out, and a null provider yields no display sets at
                // all. Every configured display set is asked for the same sample count.
                var configuredDisplaySets = this.displaySetProvider?.DisplaySets.Where((displaySet) => { return (displaySet is not null) && displaySet.HasParametersCorrectlyConfiguredForScatterplot(); });
                if (configuredDisplaySets is not null)
                {
                    foreach (var displaySet in configuredDisplaySets)
                    {
                        var instanceId = displaySet.InstanceIdentifier;
                        displaySetDataResults[instanceId] = displaySet;
                        displaySetSamples[instanceId] = numSamples;
                    }
                }

                this.parameterSetProvider.RefreshLinkedParameterDataAsync(newTimebase, displaySetSamples, displaySetDataResults, this.CompositeSessionContainer.Key, this.isLive, taskId);
            }

            // The Guid is recorded only after a request is actually sent, because the early
            // returns above leave any earlier value in place.
            this.currentDataRefreshTaskId = taskId;
        }

        private void HandleCompositeSessionContainerPrimaryCompositeSessionStateChanged(object sender, SessionStateChangedEventArgs args)
        {
            // Live means the primary session has reached Started, and any other state sets it
            // false. The value is passed along with the next request.
            this.signalQueue.Enqueue(new IsLiveChanged(args.NewState == SessionState.Started));
        }

        private void OnCompositeSessionContainerChangedSignal(CompositeSessionContainerChanged signal)
        {
            // For the same container, the subscription and the outstanding task are kept as they
            // are.
            if (object.ReferenceEquals(this.CompositeSessionContainer, signal.CompositeSessionContainer))
            {
                return;
            }

            if (this.CompositeSessionContainer is not null)
            {
                // Unhooking the old container stops its session state changes from altering
                // isLive.
                this.CompositeSessionContainer.PrimaryCompositeSessionStateChanged -= this.HandleCompositeSessionContainerPrimaryCompositeSessionStateChanged;
            }

            this.compositeSessionContainer = signal.CompositeSessionContainer;
            if (this.CompositeSessionContainer is not null)
            {
                this.CompositeSessionContainer.PrimaryCompositeSessionStateChanged += this.HandleCompositeSessionContainerPrimaryCompositeSessionStateChanged;
            }

            // Forgetting the outstanding task keeps a request against the new container from
            // waiting on the old one's completion. A late completion carrying the old Guid then no
            // longer matches.
            this.currentDataRefreshTaskId = Guid.Empty;
        }

        private void OnDataPointModeChangedSignal(DataPointModeChanged signal)
        {
            if (this.DataPointMode == signal.DataPointMode)
            {
                return;
            }

            this.dataPointMode = signal.DataPointMode;

            // A request made under the previous mode no longer holds back requests built for the
            // new mode.
            this.currentDataRefreshTaskId = Guid.Empty;
        }

        private void OnFixedFrequencyHertzSignal(FixedFrequencyHertzChanged signal)
        {
            // Takes effect on the next generated request; no refresh is triggered here.
            this.fixedFrequencyHertz = signal.FrequencyHertz;
        }

        private void OnFixedSampleCountChangedSignal(FixedSampleCountChanged signal)
        {
            // Like the frequency, the new count is used only when the next request is generated.
            this.fixedSampleCount = signal.SampleCount;
        }

        private void OnIsLiveChangedSignal(IsLiveChanged signal)
        {
            this.isLive = signal.IsLive;
        }

        private void OnIsShutdownChangedSignal(IsShutdownChanged signal)
        {
            // We want to update data at least once after shutdown changes to clear data
            this.shutdownPendingSignal = signal;
        }

        private void OnLinkedParameterDataRefreshCompletedSignal(LinkedParameterDataRefreshCompleted signal)
        {
            // Stop tracking if the linked data refresh was requested by us
            if (signal.TaskId == this.currentDataRefreshTaskId)
            {
                this.currentDataRefreshTaskId = Guid.Empty;
            }
        }

        private void OnMaxUpdateRateChangedSignal(MaximumUpdateIntervalChanged signal)
        {
            var args = signal;
            this.dataRequestsMaximumUpdateInterval = args.MaximumUpdateInterval;
            // Keeps the throttler's maximum update interval in step with the property.
            this.dataRequestThrottler.MaximumUpdateInterval = this.dataRequestsMaximumUpdateInterval;
        }

        private void OnRefreshLinkedParameterDataCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // Unboxes the Guid the request was started with. The handler only enqueues, so the
            // comparison with the tracked Guid happens inside Update.
            this.signalQueue.Enqueue(new LinkedParameterDataRefreshCompleted((Guid)args.UserState));
        }

        private void OnRefreshLinkedParameterSampleDataCompleted(object sender, AsyncCompletedEventArgs args)
        {
            this.signalQueue.Enqueue(new LinkedParameterDataRefreshCompleted((Guid)args.UserState));
        }

        private void OnRequestScatterplotDataRefreshSignal(RequestScatterplotDataRefresh signal)
        {
            // Overwrites any earlier timebase that has not been served, so only the latest one is
            // requested.
            this.mostRecentRefreshTimebase = signal.Timebase;
        }
    }
}
