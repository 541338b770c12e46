/*
 * Presents graphics presentables from an update loop, throttling each one separately. Present,
 * Cancel and UpdateIntervalsChanged only enqueue work items. Processors registered with
 * ConcurrencyMode.Exclusive then change the per-presentable dictionary, which the shown code
 * touches only from those handlers and from OnUpdate. Each update gathers presentables that have a
 * pending request and whose throttler allows work, then queues one dispatcher item that calls
 * Present on each of them. isPresenting stops a new batch from being gathered until that item
 * finishes, and the order alternates between batches.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Work;
using ZenteRix.Graphics.Api.Interfaces;
namespace ZenteRix.Graphics.Renderer;

internal sealed class UpdateLoopPresenter : WorkQueueUpdateableBase, IGraphicsPresenter
{
    /// <summary>
    /// Each Guid serves only as the key that pairs an enqueued item with its processor.
    /// </summary>
    private static readonly Guid PresentPresentableId = Guid.NewGuid();
    private static readonly Guid PresentId = Guid.NewGuid();
    private static readonly Guid CancelPresentableId = Guid.NewGuid();
    private static readonly Guid UpdateIntervalsChangedId = Guid.NewGuid();

    private readonly Dictionary<IGraphicsPresentable, PresentableDetails> presentableDetails = [];
    private readonly List<IGraphicsPresentable> presentablesToPresent = [];
    private readonly IWorkThrottlerFactory workThrottlerFactory;
    private bool flipPresentDirection;
    /// <summary>
    /// Set when a batch is queued in OnUpdate and reset at the end of HandlePresent.
    /// </summary>
    private Event isPresenting;

    public UpdateLoopPresenter(IComponentResolver componentResolver) : base(componentResolver)
    {
        this.workThrottlerFactory = componentResolver.Resolve<IWorkThrottlerFactory>();
        // The factory is assigned before the base initialisation runs.
        InitialiseUpdateable();
    }

    #region IGraphicsPresenter implementation

    public void Cancel(IGraphicsPresentable presentable)
    {
        this.WorkQueue.Enqueue(CancelPresentableId, presentable);
    }

    public void Present(IGraphicsPresentable presentable)
    {
        this.WorkQueue.Enqueue(PresentPresentableId, presentable);
    }

    public void UpdateIntervalsChanged(IGraphicsPresentable presentable)
    {
        this.WorkQueue.Enqueue(UpdateIntervalsChangedId, presentable);
    }

    #endregion

    #region Overrides

    protected override void OnDisposeManagedResources()
    {
        // Cancels the work queues before the base disposal.
        this.CancelWorkQueues(true);
        base.OnDisposeManagedResources();
    }

    protected override void OnRegisterProcessors()
    {
        this.WorkQueue.AddProcessor<IGraphicsPresentable>(PresentPresentableId, HandlePresentPresentable, null, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive);
        this.WorkQueue.AddProcessor<IGraphicsPresentable>(CancelPresentableId, HandleCancelPresentable, null, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive);
        this.WorkQueue.AddProcessor<IGraphicsPresentable>(UpdateIntervalsChangedId, HandleUpdateIntervalsChanged, null, null, ProcessingMode.Normal, ConcurrencyMode.Exclusive);
        // Unlike the other three handlers, HandlePresent is registered as a dispatcher processor
        // and takes no payload; it reads presentablesToPresent instead.
        this.WorkQueue.AddDispatcherProcessor(PresentId, HandlePresent, null, null, ConcurrencyMode.Exclusive);
    }

    protected override void OnUpdate(TimeSpan elapsedTime)
    {
        // Skips gathering while a batch is in flight, so presentablesToPresent is never changed
        // while HandlePresent iterates it.
        if (isPresenting.IsSet())
        {
            return;
        }

        foreach (KeyValuePair<IGraphicsPresentable, PresentableDetails> keyValuePair in this.presentableDetails)
        {
            // A request that its throttler refuses keeps Present set, so it is tried again on a
            // later update. Only a gathered request has its flag cleared.
            if (keyValuePair.Value.Present && keyValuePair.Value.Throttler.CanWorkProceed)
            {
                this.presentablesToPresent.Add(keyValuePair.Key);
                keyValuePair.Value.Present = false;
            }
        }

        if (this.presentablesToPresent.Count > 0)
        {
            isPresenting.Set();
            this.WorkQueue.Enqueue(PresentId);
            // Queues and starts processing the present item at once, instead of waiting for other
            // work.
            this.WorkQueue.Process();
        }
    }

    #endregion

    #region Handling

    private void HandleCancelPresentable(IProcessorContext context, IGraphicsPresentable presentable)
    {
        // Removing a presentable that isn't registered does nothing. A later Present request
        // registers it again with a new throttler.
        this.presentableDetails.Remove(presentable);
    }

    private void HandlePresent(IProcessorContext context)
    {
        int count = presentablesToPresent.Count;
        // Alternates the direction of each batch. For example, if A, B and C are gathered twice in
        // a row, they are presented as A, B, C and then as C, B, A.
        if (flipPresentDirection)
        {
            for (int i = count - 1; i >= 0; i--)
            {
                presentablesToPresent[i].Present();
            }
            flipPresentDirection = false;
        }
        else
        {
            for (int i = 0; i < count; i++)
            {
                presentablesToPresent[i].Present();
            }
            flipPresentDirection = true;
        }
        // Clearing the list and resetting the flag only after every Present call lets the next
        // update gather a new batch safely.
        this.presentablesToPresent.Clear();
        isPresenting.Reset();
    }

    private void HandlePresentPresentable(IProcessorContext context, IGraphicsPresentable presentable)
    {
        // A known presentable is just flagged. A new one gets details whose Present already starts
        // true, so its first request is pending at once.
        if (this.presentableDetails.TryGetValue(presentable, out PresentableDetails? details))
        {
            details.Present = true;
        }
        else
        {
            details = new PresentableDetails(this.workThrottlerFactory, presentable);
            this.presentableDetails.Add(presentable, details);
        }
    }

    private void HandleUpdateIntervalsChanged(IProcessorContext context, IGraphicsPresentable presentable)
    {
        // Requests for unregistered presentables are ignored; their intervals are read when they
        // are registered.
        if (this.presentableDetails.TryGetValue(presentable, out PresentableDetails? details))
        {
            // Both intervals are copied onto the existing throttler, so later CanWorkProceed
            // checks use the new values.
            details.Throttler.UpdateInterval = presentable.UpdateInterval;
            details.Throttler.MaximumUpdateInterval = presentable.MaximumUpdateInterval;
        }
    }

    #endregion

    private sealed class PresentableDetails
    {
        public PresentableDetails(IWorkThrottlerFactory workThrottlerFactory, IGraphicsPresentable presentable)
        {
            this.Throttler = workThrottlerFactory.CreateWorkThrottler(presentable.UpdateInterval, presentable.MaximumUpdateInterval, true);
        }

        /// <summary>
        /// Starts true so that the request which creates these details is presented on a later
        /// update.
        /// </summary>
        public bool Present { get; set; } = true;
        public IWorkThrottler Throttler { get; }
    }
}
