/*
 * Throttles data refreshes for display sets by turning property changes, refresh requests,
 * session-state changes and refresh completions into signals that are applied only inside Update.
 * Each Update tick drains the queue, applies settings and passes the latest requested timebase to
 * GenerateDataRequests. That method asks the parameter set provider for either all samples or a
 * fixed number of samples. Only one refresh is in flight at a time: its task id is stored, and a
 * request made while it runs, or while no session container is set, is queued again for a later
 * tick. A completion signal carrying the same id clears the stored id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
using ZenteRix.Plugins.DisplaySetHelper.Signals;

namespace ZenteRix.Plugins.DisplaySetHelper.DisplaySets
{
    public sealed class DataController : IDataController, IUpdateable
    {
        private readonly IDisplaySetProvider displaySetProvider;
        private readonly IParameterSetControllerLinkCollectionFactory parameterSetControllerLinkCollectionFactory;
        private readonly IParameterSetProvider parameterSetProvider;
        private readonly SignalQueue signalQueue;
        private ICompositeSessionContainerController compositeSessionContainer;
        /// <summary>
        /// Guid.Empty means no refresh is outstanding; any other value is the id of the last
        /// request sent. Changing the session container or data point mode also resets it to
        /// Guid.Empty.
        /// </summary>
        private Guid currentDataRefreshTaskId;
        private DataPointMode dataPointMode;
        private double fixedFrequencyHertz;
        private int fixedSampleCount;
        private bool isLive;
        /// <summary>
        /// Period between queue drains, derived from updateFrequencyHertz in
        /// SetUpdateFrequencyHertz.
        /// </summary>
        private TimeSpan targetElapsedTime;
        /// <summary>
        /// Time accumulated from Update calls and not yet consumed by a whole period.
        /// </summary>
        private TimeSpan timeSinceLastUpdate;
        private double updateFrequencyHertz;

        public DataController(
            IDisplaySetProvider displaySetProvider, IParameterSetProvider parameterSetProvider,
            IParameterSetControllerLinkCollectionFactory parameterSetControllerLinkCollectionFactory)
        {
            this.displaySetProvider = displaySetProvider;
            this.parameterSetProvider = parameterSetProvider;
            this.parameterSetControllerLinkCollectionFactory = parameterSetControllerLinkCollectionFactory;
            this.signalQueue = new SignalQueue();

            // At this point updateFrequencyHertz is still 0, so the value 5 passes the unchanged
            // check and sets the first period.
            this.SetUpdateFrequencyHertz(5);

            this.currentDataRefreshTaskId = Guid.Empty;

            // The completion handlers only enqueue signals, so the stored task id is cleared
            // inside Update rather than on the caller's thread.
            this.parameterSetProvider.RefreshLinkedParameterDataCompleted +=
                this.OnRefreshLinkedParameterDataCompleted;
            this.parameterSetProvider.RefreshLinkedParameterSampleDataCompleted +=
                this.OnRefreshLinkedParameterSampleDataCompleted;
        }

        /// <summary>
        /// Like the other settable properties here, the setter only queues a signal, so the getter
        /// keeps returning the old value until the next Update drains the queue.
        /// </summary>
        public ICompositeSessionContainerController CompositeSessionContainer
        {
            get { return this.compositeSessionContainer; }
            set { this.signalQueue.Enqueue(new CompositeSessionContainerChanged(value)); }
        }

        public DataPointMode DataPointMode
        {
            get { return this.dataPointMode; }
            set { this.signalQueue.Enqueue(new DataPointModeChanged(value)); }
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

        public double UpdateFrequencyHertz
        {
            get { return this.updateFrequencyHertz; }
            set { this.signalQueue.Enqueue(new UpdateFrequencyHertzChanged(value)); }
        }

        /// <summary>
        /// Only the timebase of the last request in one drain is used; earlier ones in the same
        /// batch are overwritten.
        /// </summary>
        public void RequestDataRefresh(IDataRange timebase)
        {
            this.signalQueue.Enqueue(new RequestDataRefresh(timebase));
        }

        /// <summary>
        /// Runs one drain per whole period accumulated. For example, with a 200 ms period and 450
        /// ms elapsed, the loop runs twice and carries 50 ms over to the next call.
        /// </summary>
        public void Update(TimeSpan elapsedTime)
        {
            this.timeSinceLastUpdate = this.timeSinceLastUpdate + elapsedTime;
            while (this.timeSinceLastUpdate >= this.targetElapsedTime)
            {
                IDataRange dataRange = this.ProcessSignalQueue().Timebase;
                if (dataRange != null)
                {
                    // A refresh already in flight, or no session container, postpones the request
                    // by queueing the same timebase again instead of dropping it.
                    if (this.currentDataRefreshTaskId != Guid.Empty || this.CompositeSessionContainer == null)
                    {
                        this.signalQueue.Enqueue(new RequestDataRefresh(dataRange));
                    }
                    else
                    {
                        this.GenerateDataRequests(dataRange);
                    }
                }

                this.timeSinceLastUpdate = this.timeSinceLastUpdate - this.targetElapsedTime;
            }
        }

        /// <summary>
        /// Builds one batch request for every display set and records its task id. In the fixed
        /// modes it returns without sending anything, and without setting the id, when the
        /// frequency is zero or the sample count is not positive.
        /// </summary>
        private void GenerateDataRequests(IDataRange timebase)
        {
            Guid taskId = Guid.NewGuid();
            if (this.DataPointMode == DataPointMode.AllSamples)
            {
                // Each display set whose parameters pass HasParametersCorrectlyConfigured is
                // itself the result container, keyed by its instance identifier.
                Dictionary<Guid, IBatchSampleDataResultContainer> currentValueContainerMap =
                    new Dictionary<Guid, IBatchSampleDataResultContainer>();
                foreach (IDisplaySet displaySet in this.displaySetProvider.DisplaySets)
                {
                    if (displaySet.HasParametersCorrectlyConfigured())
                    {
                        currentValueContainerMap[displaySet.InstanceIdentifier] = displaySet;
                    }
                }

                Dictionary<Guid, IParameterSetControllerLinkCollection> linkCollectionMap =
                    new Dictionary<Guid, IParameterSetControllerLinkCollection>();
                // This loop walks every display set, not only the configured ones, to group links
                // by the parameter set of each set's source parameter.
                foreach (IDisplaySet displaySet in this.displaySetProvider.DisplaySets)
                {
                    IParameterController sourceParameter =
                        this.displaySetProvider.GetDisplaySetParameterForDataPointMode(displaySet.InstanceIdentifier,
                            this.DataPointMode);

                    if (sourceParameter == null)
                    {
                        continue;
                    }

                    IParameterSetController sourceParameterSet =
                        this.parameterSetProvider.GetParentParameterSetController(sourceParameter);
                    if (sourceParameterSet == null)
                    {
                        continue;
                    }

                    // Display sets that share a source parameter set share one link collection, so
                    // it is created only the first time that parameter set is seen.
                    if (!linkCollectionMap.TryGetValue(sourceParameterSet.InstanceIdentifier,
                        out IParameterSetControllerLinkCollection resultLinkCollection))
                    {
                        resultLinkCollection =
                            this.parameterSetControllerLinkCollectionFactory.Create(sourceParameterSet);
                        linkCollectionMap[sourceParameterSet.InstanceIdentifier] = resultLinkCollection;
                    }

                    // Every other parameter of the display set adds its parent parameter set as a
                    // link. Parameters without a parent set are skipped.
                    foreach (IParameterController parameter in displaySet.ParameterControllers)
                    {
                        if (parameter == sourceParameter)
                        {
                            continue;
                        }

                        IParameterSetController linkParameterSet =
                            this.parameterSetProvider.GetParentParameterSetController(parameter);
                        if (linkParameterSet == null)
                        {
                            continue;
                        }

                        resultLinkCollection.AddLinkedItem(linkParameterSet);
                    }
                }

                this.parameterSetProvider.RefreshLinkedParameterSampleDataAsync(timebase, linkCollectionMap,
                    currentValueContainerMap, this.CompositeSessionContainer.Key, this.isLive, taskId);
            }
            else
            {
                int sampleCount;
                // Any mode other than AllSamples and FixedFrequency uses FixedSampleCount.
                if (this.DataPointMode == DataPointMode.FixedFrequency)
                {
                    if (this.FixedFrequencyHertz.Is(0))
                    {
                        return;
                    }

                    // The length is scaled by hertz divided by 1E9; for example, a length of
                    // 2,000,000,000 at 10 Hz gives 20 samples.
                    sampleCount = (int) Math.Round(timebase.Length * (this.FixedFrequencyHertz / 1E9));
                }
                else
                {
                    if (this.FixedSampleCount <= 0)
                    {
                        return;
                    }

                    sampleCount = this.FixedSampleCount;
                }

                // At least two samples keeps sampleCount - 1 at one or more for the division that
                // follows.
                if (sampleCount < 2)
                {
                    sampleCount = 2;
                }

                // e.g. a 1E9 length with 201 samples gives a 5E6 span. When the range is shorter
                // than sampleCount - 1, the span is raised to one so the next lines can divide.
                long single2KhzSpan = Math.Max(1L, timebase.Length / (sampleCount - 1));
                // Integer division snaps the start and end down to multiples of the span. For
                // example, a start of 12,345,678 with a span of 5,000,000 becomes 10,000,000.
                // Negative values round toward zero.
                long dataRefreshStart = (timebase.Start / single2KhzSpan) * single2KhzSpan;
                long dataRefreshEnd = (timebase.End / single2KhzSpan) * single2KhzSpan;
                DataRange fixedTimebase = new DataRange(dataRefreshStart,  dataRefreshEnd);
                
                Dictionary<Guid, IBatchSampleDataResultContainer> containerMap =
                    new Dictionary<Guid, IBatchSampleDataResultContainer>();
                Dictionary<Guid, int> sampleCounts = new Dictionary<Guid, int>();
                // Every configured display set gets the same sample count, keyed by the same
                // identifier as its container.
                foreach (IDisplaySet parameterDisplaySet in this.displaySetProvider.DisplaySets.Where(
                    displaySet => { return displaySet.HasParametersCorrectlyConfigured(); }))
                {
                    Guid instanceIdentifier = parameterDisplaySet.InstanceIdentifier;
                    containerMap[instanceIdentifier] = parameterDisplaySet;
                    sampleCounts[instanceIdentifier] = sampleCount;
                }

                this.parameterSetProvider.RefreshLinkedParameterDataAsync(fixedTimebase, sampleCounts, containerMap,
                    this.CompositeSessionContainer.Key, this.isLive, taskId);
            }

            // Stored last so that Update holds back further requests until a completion with this
            // id arrives.
            this.currentDataRefreshTaskId = taskId;
        }

        private void HandleCompositeSessionContainerPrimaryCompositeSessionStateChanged(object sender,
            SessionStateChangedEventArgs args)
        {
            // Only the Live state counts as live; every other state sets isLive to false, which is
            // passed to later requests.
            this.signalQueue.Enqueue(new IsLiveChanged(args.NewState == SessionState.Live));
        }

        private void OnRefreshLinkedParameterDataCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // The completion's UserState is cast to Guid and matched against the stored task id
            // when the signal is processed.
            this.signalQueue.Enqueue(new LinkedParameterDataRefreshCompleted((Guid) args.UserState));
        }

        private void OnRefreshLinkedParameterSampleDataCompleted(object sender, AsyncCompletedEventArgs args)
        {
            this.signalQueue.Enqueue(new LinkedParameterDataRefreshCompleted((Guid) args.UserState));
        }

        /// <summary>
        /// Applies every dequeued signal in order and returns only the last requested timebase, or
        /// null if none was requested. Any signal type not listed here throws.
        /// </summary>
        private SignalQueueResults ProcessSignalQueue()
        {
            IReadOnlyList<ISignal> signalsToProcess = this.signalQueue.DequeueAllNew();
            int count = signalsToProcess.Count;

            SignalQueueResults results = new SignalQueueResults();
            for (int i = 0; i < count; i++)
            {
                ISignal signal = signalsToProcess[i];
                Guid signalId = signal.SignalId;
                if (SignalIds.RequestDataRefreshId == signalId)
                {
                    RequestDataRefresh requestDataRefreshSignal = (RequestDataRefresh) signal;
                    results.Timebase = requestDataRefreshSignal.Timebase;
                }
                else if (SignalIds.LinkedParameterDataRefreshCompletedId == signalId)
                {
                    // A completion from an older request leaves the current id in place, so stale
                    // results do not unblock a newer refresh.
                    if (((LinkedParameterDataRefreshCompleted) signal).TaskId == this.currentDataRefreshTaskId)
                    {
                        this.currentDataRefreshTaskId = Guid.Empty;
                    }
                }
                else if (SignalIds.DataPointModeChangedId == signalId)
                {
                    DataPointModeChanged dataPointModeChangedSignal = (DataPointModeChanged) signal;
                    this.SetDataPointMode(dataPointModeChangedSignal.DataPointMode);
                }
                else if (SignalIds.FixedFrequencyHertzChangedId == signalId)
                {
                    FixedFrequencyHertzChanged fixedFrequencyHertzChangedSignal = (FixedFrequencyHertzChanged) signal;
                    this.SetFixedFrequencyHertz(fixedFrequencyHertzChangedSignal.FrequencyHertz);
                }
                else if (SignalIds.FixedSampleCountChangedId == signalId)
                {
                    FixedSampleCountChanged fixedSampleCountChangedSignal = (FixedSampleCountChanged) signal;
                    this.SetFixedSampleCount(fixedSampleCountChangedSignal.SampleCount);
                }
                else if (SignalIds.IsLiveChangedId == signalId)
                {
                    IsLiveChanged isLiveChangedSignal = (IsLiveChanged) signal;
                    this.SetIsLive(isLiveChangedSignal.IsLive);
                }
                else if (SignalIds.UpdateFrequencyHertzChangedId == signalId)
                {
                    UpdateFrequencyHertzChanged updateFrequencyHertzChangedSignal =
                        (UpdateFrequencyHertzChanged) signal;
                    this.SetUpdateFrequencyHertz(updateFrequencyHertzChangedSignal.UpdateFrequencyHertz);
                }
                else if (SignalIds.CompositeSessionContainerChangedId == signalId)
                {
                    CompositeSessionContainerChanged compositeSessionContainerChangedSignal =
                        (CompositeSessionContainerChanged) signal;
                    this.SetCompositeSessionContainer(compositeSessionContainerChangedSignal
                        .CompositeSessionContainer);
                }
                else
                {
                    throw new InvalidOperationException($"Unhandled signal: {signal.GetType().Name}");
                }
            }

            return results;
        }

        private void SetCompositeSessionContainer(ICompositeSessionContainerController value)
        {
            // Setting the same container again is a no-op and keeps any outstanding task id.
            if (this.CompositeSessionContainer == value)
            {
                return;
            }

            // Moves the session-state handler from the old container to the new one so that only
            // the current container can change isLive.
            if (this.CompositeSessionContainer != null)
            {
                this.CompositeSessionContainer.PrimaryCompositeSessionStateChanged -=
                    this.HandleCompositeSessionContainerPrimaryCompositeSessionStateChanged;
            }

            this.compositeSessionContainer = value;

            if (this.CompositeSessionContainer != null)
            {
                this.CompositeSessionContainer.PrimaryCompositeSessionStateChanged +=
                    this.HandleCompositeSessionContainerPrimaryCompositeSessionStateChanged;
            }

            // A request sent against the previous container no longer blocks new requests.
            this.currentDataRefreshTaskId = Guid.Empty;
        }

        private void SetDataPointMode(DataPointMode value)
        {
            if (this.DataPointMode == value)
            {
                return;
            }

            this.dataPointMode = value;

            // Clearing the id lets a request in the new mode be sent without waiting for the old
            // one to complete.
            this.currentDataRefreshTaskId = Guid.Empty;
        }

        private void SetFixedFrequencyHertz(double value)
        {
            this.fixedFrequencyHertz = value;
        }

        private void SetFixedSampleCount(int value)
        {
            this.fixedSampleCount = value;
        }

        private void SetIsLive(bool value)
        {
            this.isLive = value;
        }

        private void SetUpdateFrequencyHertz(double value)
        {
            // Zero or negative frequencies, and a value Is reports as matching the current one,
            // leave the period unchanged.
            if (this.UpdateFrequencyHertz.Is(value) || value <= 0)
            {
                return;
            }

            this.updateFrequencyHertz = value;

            // One tick is 100 ns, so 1E9 / 100 is ticks per second; 5 Hz gives 2,000,000 ticks,
            // i.e. 200 ms. Zero or negative hertz is ignored above.
            this.targetElapsedTime = TimeSpan.FromTicks((long) (1E9 / 100 / this.UpdateFrequencyHertz));
            // The accumulator restarts, so the new period is measured from this drain.
            this.timeSinceLastUpdate = TimeSpan.Zero;
        }

        /// <summary>
        /// Carries what one drain of the queue produced; Timebase stays null when no refresh was
        /// requested.
        /// </summary>
        private sealed class SignalQueueResults
        {
            public IDataRange Timebase { get; set; }
        }
    }
}
