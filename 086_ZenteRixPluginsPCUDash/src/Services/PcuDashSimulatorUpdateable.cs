/*
 * Drives a PCU simulator dash from session data through a work queue: public setters only enqueue
 * values under fixed ids, and the processors registered for those ids in OnRegisterProcessors
 * change the shared fields (simulator, alignments, shift-light bits, firstFramePending).
 * UpdateValues calls are deduplicated and throttled, then read the LED status parameter into
 * shift-light bits and gather CAN samples from all session controllers. Those samples feed a send
 * processor that re-enqueues itself after each batch. A separate self-re-enqueuing poll checks the
 * simulator for errors, new frames and changed shift lights and queues an invalidate when any
 * changed. DrawGraphics hands the current alignment, error text and shift-light bits to the
 * simulator's Render.
 */
using System.Threading.Tasks;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Utilities;
using ZenteRix.Api.Work;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.PCUDash.Models;
using ZenteRix.Plugins.PCUDash.ViewModels;
using CDSimClient.Interop.Interfaces;
using CDSimClient.Interop.Pcu;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using static ZenteRix.Api.Presentation.Extensions.DisplayPropertyOptionsExtensions;

namespace ZenteRix.Plugins.PCUDash.Services;

internal sealed class PcuDashSimulatorUpdateable : WorkQueueUpdateableBase
{
    /// <summary>
    /// Fixed rate for the poll throttler; the send throttler takes Max of this and the configured
    /// refresh rate.
    /// </summary>
    private const AutoDataRefreshRatesHz MinimalSendDataToSimulatorRate = AutoDataRefreshRatesHz.FifteenHertz;

    /// <summary>
    /// These ids pair each Enqueue call with its processor. They are static, so every instance
    /// shares them, and new per process.
    /// </summary>
    private static readonly Guid GetDataId = Guid.NewGuid();
    private static readonly Guid SendDataToSimulatorId = Guid.NewGuid();
    private static readonly Guid HorizontalAlignmentChangedId = Guid.NewGuid();
    private static readonly Guid InvalidateId = Guid.NewGuid();
    private static readonly Guid PollId = Guid.NewGuid();
    private static readonly Guid SetSimulatorId = Guid.NewGuid();
    private static readonly Guid UpdateFrequencyHertzUpdateId = Guid.NewGuid();
    private static readonly Guid UpdateValuesId = Guid.NewGuid();
    private static readonly Guid VerticalAlignmentChangedId = Guid.NewGuid();

    /// <summary>
    /// Reused for every draw; Set re-points it at the current graphics and alignment before each
    /// Render.
    /// </summary>
    private readonly GdiGraphicsDetails graphicsDetails = new GdiGraphicsDetails();
    private readonly IWorkThrottler pollThrottler;
    private readonly IWorkThrottler sendDataToSimulatorThrottler;
    private readonly IWorkThrottler updateThrottler;
    private readonly SimulatorDashViewModel simulatorDashViewModel;
    private readonly ILogger logger;
    private readonly PcuDashInfo pcuDashInfo;


    /// <summary>
    /// Latest CAN samples gathered by ProcessGetData and re-sent by the send loop; starts empty
    /// rather than null.
    /// </summary>
    private IEnumerable<ICanInstance> canDataResult = Enumerable.Empty<ICanInstance>();
    private HorizontalAlignment horizontalAlignment;
    /// <summary>
    /// Becomes true once an update passes the view-model check in FilterUpdateValues; until then
    /// repeated points are not discarded as duplicates.
    /// </summary>
    private bool isInitialised;
    private string lastErrorMessage;
    /// <summary>
    /// True until ProcessPoll sees an updated frame, and set again whenever a different simulator
    /// is set. While true, FilterGetData returns FramePending and ProcessUpdateValues goes through
    /// the GetData queue instead of fetching inline.
    /// </summary>
    private bool firstFramePending = true;
    private IPcuSimulator pcuSimulator;
    /// <summary>
    /// Set by ProcessGetData from the LED status parameter and read by DrawGraphics.
    /// </summary>
    private uint shiftLightsBits;
    /// <summary>
    /// Marks a shift-light change not yet repainted; ProcessPoll clears it and queues an
    /// invalidate.
    /// </summary>
    private bool shiftLightsBitsUpdated;
    private VerticalAlignment verticalAlignment;

    public PcuDashSimulatorUpdateable(
        IComponentResolver componentResolver,
        SimulatorDashViewModel simulatorDashViewModel,
        string title,
        AutoDataRefreshRatesHz autoDataRefreshRatesHz,
        AtlasHorizontalAlignment horizontalAlignment,
        AtlasVerticalAlignment verticalAlignment,
        PcuDashInfo pcuDashInfo,
        ILogger logger)
        : base(componentResolver, $"{title}.PcuDashSimulatorUpdateable")
    {
        this.simulatorDashViewModel = simulatorDashViewModel;
        // Stored in the graphics layer's own alignment types; ToAlignment maps unknown values to
        // Centre.
        this.horizontalAlignment = ToAlignment(horizontalAlignment);
        this.verticalAlignment = ToAlignment(verticalAlignment);
        this.pcuDashInfo = pcuDashInfo;
        var workThrottlerFactory = componentResolver.Resolve<IWorkThrottlerFactory>();
        // The update interval follows the configured rate and can be changed later through
        // SetAutoDataRefreshRatesHz; the poll and send intervals are fixed here.
        this.updateThrottler = workThrottlerFactory.CreateWorkThrottler(autoDataRefreshRatesHz.ConvertToTimeSpan());
        this.pollThrottler = workThrottlerFactory.CreateWorkThrottler(MinimalSendDataToSimulatorRate.ConvertToTimeSpan());
        this.sendDataToSimulatorThrottler = workThrottlerFactory.CreateWorkThrottler((autoDataRefreshRatesHz.Max(MinimalSendDataToSimulatorRate)).ConvertToTimeSpan());
        this.logger = logger;
        InitialiseUpdateable(true);
    }

    public long? CurrentPoint { get; internal set; }

    public bool? IsLive { get; internal set; }

    /// <summary>
    /// Write-only: the simulator is applied later on the work queue by ProcessSetSimulator, not
    /// during this call.
    /// </summary>
    public IPcuSimulator PcuSimulator
    {
        set { WorkQueue.Enqueue(SetSimulatorId, value); }
    }

    /// <summary>
    /// Draws nothing until a simulator is set or when the graphics is not GDI. It reads fields that
    /// processors write, on the calling thread.
    /// </summary>
    public void DrawGraphics(IGraphics graphics)
    {
        if (this.pcuSimulator is null)
            return;
        if (graphics is not IGdiGraphics gdiGraphics)
            return;

        this.graphicsDetails.Set(gdiGraphics, this.horizontalAlignment, this.verticalAlignment);
        this.pcuSimulator.Render(this.graphicsDetails, this.lastErrorMessage, this.shiftLightsBits, this.pcuDashInfo);
    }

    public void SetAutoDataRefreshRatesHz(AutoDataRefreshRatesHz value)
    {
        WorkQueue.Enqueue(UpdateFrequencyHertzUpdateId, value);
    }

    public void SetHorizontalAlignment(AtlasHorizontalAlignment atlasHorizontalAlignment)
    {
        var alignment = ToAlignment(atlasHorizontalAlignment);
        WorkQueue.Enqueue(HorizontalAlignmentChangedId, alignment);
    }

    public void SetVerticalAlignment(AtlasVerticalAlignment atlasVerticalAlignment)
    {
        var alignment = ToAlignment(atlasVerticalAlignment);
        WorkQueue.Enqueue(VerticalAlignmentChangedId, alignment);
    }

    public void UpdateValues(long currentPoint, bool isLive)
    {
        WorkQueue.Enqueue(UpdateValuesId, currentPoint, isLive);
    }

    protected override void OnDisposeManagedResources()
    {
        // Queues are cancelled off the calling thread, and disposal waits for cancellation to
        // finish, so no processor uses the simulator after it is disposed.
        Task.Run(() => CancelWorkQueues(true)).GetAwaiter().GetResult();

        // Runs only after the queues are cancelled above; nulling it makes IsValidSimulator false
        // and DrawGraphics a no-op afterwards.
        this.pcuSimulator?.Dispose();
        this.pcuSimulator = null;

        base.OnDisposeManagedResources();
    }

    protected override void OnRegisterProcessors()
    {
        WorkQueue.AddProcessor<AutoDataRefreshRatesHz>(UpdateFrequencyHertzUpdateId, (_, rate) =>
        {
            // Intentionally, the MinimalSendDataToSimulatorRate is not changed as it's fixed at 15Hz.
            this.updateThrottler.UpdateInterval = rate.ConvertToTimeSpan();
        });
        // Value updates are throttled at the refresh rate; FilterUpdateValues drops repeats and
        // anything arriving before the view model is initialised.
        WorkQueue.AddTaskPoolProcessor<long, bool>(UpdateValuesId, ProcessUpdateValues, this.updateThrottler, FilterUpdateValues);
        // Sends are discarded while the simulator is not valid.
        WorkQueue.AddTaskPoolProcessor<IEnumerable<ICanInstance>>(SendDataToSimulatorId, SendCanInstanceToSimulator, this.sendDataToSimulatorThrottler, FilterSendDataToSimulator);
        WorkQueue.AddProcessor<IPcuSimulator>(SetSimulatorId, ProcessSetSimulator);
        // FilterPoll re-enqueues PollId on every pass, so polling never stops; pollThrottler paces
        // it at the fixed rate.
        WorkQueue.AddTaskPoolProcessor(PollId, ProcessPoll, throttler: this.pollThrottler, filter: FilterPoll);
        // Long-running: each invalidate stays in progress until OnInvalidateComplete calls
        // LongRunningWorkCompleted.
        WorkQueue.AddLongRunningProcessor(InvalidateId, ProcessInvalidate, FilterInvalidate, null, ProcessingMode.NonBlocking);
        WorkQueue.AddProcessor<HorizontalAlignment>(HorizontalAlignmentChangedId, ProcessHorizontalAlignmentChanged);
        WorkQueue.AddProcessor<VerticalAlignment>(VerticalAlignmentChangedId, ProcessVerticalAlignmentChanged);
        // GetData has no throttler; FilterGetData holds it back while the first frame is pending.
        WorkQueue.AddTaskPoolProcessor<long, bool>(GetDataId, ProcessGetData, FilterGetData, null, ProcessingMode.NonBlocking);

        // Kick off periodic polling
        WorkQueue.Enqueue(PollId);
    }

    private ProcessorFilterResult ContinueForValidSimulatorOnly()
    {
        if (!IsValidSimulator())
            return ProcessorFilterResult.Discard;
        return ProcessorFilterResult.Continue;
    }

    /// <summary>
    /// Discards the fetch when there is no valid simulator, and returns FramePending when no frame
    /// has been updated since the simulator was set.
    /// </summary>
    private ProcessorFilterResult FilterGetData(IProcessorContext context, long currentPoint, bool isLive)
    {
        if (!IsValidSimulator())
            return ProcessorFilterResult.Discard;
        if (firstFramePending)
            return ProcessorFilterResult.FramePending;
        return ProcessorFilterResult.Continue;
    }

    /// <summary>
    /// Checking GraphicsRenderer here lets ProcessInvalidate dereference it without a null check.
    /// </summary>
    private ProcessorFilterResult FilterInvalidate(IProcessorContext arg)
    {
        if (simulatorDashViewModel.GraphicsRenderer == null || !IsValidSimulator())
        {
            return ProcessorFilterResult.Discard;
        }
        return ProcessorFilterResult.Continue;
    }

    private ProcessorFilterResult FilterPoll(IProcessorContext context)
    {
        // Re-enqueued before the validity check, so the poll loop survives periods with no valid
        // simulator.
        WorkQueue.Enqueue(PollId);

        return ContinueForValidSimulatorOnly();
    }

    private ProcessorFilterResult FilterSendDataToSimulator(IProcessorContext context, IEnumerable<ICanInstance> canInstances)
    {
        return ContinueForValidSimulatorOnly();
    }

    /// <summary>
    /// The point and live flag are recorded even when the view model is not ready, but
    /// isInitialised stays false, so the same pair is not treated as a duplicate later. Example:
    /// (100, true) arrives before the view model is initialised and is discarded. Once the view
    /// model is initialised, (100, true) arrives again and continues. A third (100, true) is then
    /// discarded.
    /// </summary>
    private ProcessorFilterResult FilterUpdateValues(IProcessorContext context, long currentPoint, bool isLive)
    {
        if (this.isInitialised &&
            this.CurrentPoint == currentPoint &&
            this.IsLive == isLive)
        {
            // Already processed, no need to keep evaluating
            return ProcessorFilterResult.Discard;
        }

        this.CurrentPoint = currentPoint;
        this.IsLive = isLive;

        if (!simulatorDashViewModel.Initialised)
        {
            return ProcessorFilterResult.Discard;
        }

        this.isInitialised = true;

        return ProcessorFilterResult.Continue;
    }

    /// <summary>
    /// Reads forward from the point for this dash's CAN bus across every session controller; ToList
    /// fixes the result so repeated sends do not re-query.
    /// </summary>
    private IEnumerable<ICanInstance> GetCanDataSamplesFromAllControllers(long currentPoint)
    {
        return simulatorDashViewModel.Model.SessionControllers.SelectMany(sessionController =>
            sessionController.GetCanDataSamples(simulatorDashViewModel.CANBusIdentifier, currentPoint, SampleDirection.Forward)).ToList();
    }

    private bool IsValidSimulator()
    {
        // A null simulator counts as invalid.
        return this.pcuSimulator?.IsValid ?? false;
    }

    /// <summary>
    /// When the renderer reports Invalidated, another invalidate is queued before this one is
    /// marked complete.
    /// </summary>
    private void OnInvalidateComplete(InvalidationStatus status)
    {
        if (status == InvalidationStatus.Invalidated)
        {
            WorkQueue.Enqueue(InvalidateId);
        }

        WorkQueue.LongRunningWorkCompleted(InvalidateId);
    }

    /// <summary>
    /// A parameter whose name matches the LED status name and has a sample supplies the bits. The
    /// double is cast to uint, truncating the value, so 5.0 gives bits 101. Only a changed value
    /// sets the update flag. If several parameters match, the last one with a sample wins.
    /// </summary>
    private void ProcessGetData(IProcessorContext context, long currentPoint, bool isLive)
    {
        foreach (var parameterViewModel in simulatorDashViewModel.ParameterViewModels)
        {
            if (parameterViewModel.Model.Name == simulatorDashViewModel.LedStatusParameterName &&
                parameterViewModel.Model.TryGetSampleDataValue(SampleDirection.Forward, currentPoint, isLive, out double sampleDataValue))
            {
                uint shiftLights = (uint)sampleDataValue;

                if (this.shiftLightsBits != shiftLights)
                {
                    this.shiftLightsBits = shiftLights;
                    this.shiftLightsBitsUpdated = true;
                }
            }
        }

        // Replaces the CAN data and starts a send; because each send re-enqueues itself, later
        // sends pick up this newest canDataResult.
        this.canDataResult = GetCanDataSamplesFromAllControllers(currentPoint);
        SendDataToSimulator();
    }

    private void ProcessHorizontalAlignmentChanged(IProcessorContext context, HorizontalAlignment alignment)
    {
        this.horizontalAlignment = alignment;
        // A new alignment only affects drawing, so a repaint is queued.
        WorkQueue.Enqueue(InvalidateId);
    }

    private void ProcessInvalidate(IProcessorContext arg)
    {
        // OnInvalidateComplete receives the outcome and releases the long-running slot.
        simulatorDashViewModel.GraphicsRenderer.Invalidate(OnInvalidateComplete);
    }

    private void ProcessPoll(IProcessorContext context)
    {
        var needsRepaint = false;

        // The error is logged and repainted only when its text differs from the last one, so a
        // repeating error is logged once.
        if (!this.pcuSimulator.Poll(20))
        {
            var lastError = this.pcuSimulator.LastErrorMessage;
            if (this.lastErrorMessage != lastError)
            {
                this.lastErrorMessage = lastError;
                needsRepaint = true;
                this.logger.Error(lastError);
            }
        }

        // Clearing firstFramePending stops FilterGetData returning FramePending and lets
        // ProcessUpdateValues fetch inline.
        if (this.pcuSimulator.WasFrameUpdated())
        {
            this.firstFramePending = false;
            needsRepaint = true;
        }

        if (this.shiftLightsBitsUpdated)
        {
            this.shiftLightsBitsUpdated = false;
            needsRepaint = true;
        }

        if (needsRepaint)
        {
            WorkQueue.Enqueue(InvalidateId);
        }

    }


    private void ProcessSetSimulator(IProcessorContext context, IPcuSimulator simulator)
    {
        // Setting the same instance again changes nothing; only a different simulator resets
        // firstFramePending.
        if (this.pcuSimulator != simulator)
        {
            this.pcuSimulator = simulator;
            this.firstFramePending = true;
        }
    }

    /// <summary>
    /// If MD5Hash is active and its UpdateValue reports a change at this point, the settings are
    /// reloaded from pcuDashInfo. After a reload, or while no frame has arrived, the fetch goes
    /// through the GetData queue and its filter. Otherwise the fetch runs inline on this task.
    /// </summary>
    private void ProcessUpdateValues(IProcessorContext context, long currentPoint, bool isLive)
    {
        var needsRepaint = false;
        if (this.simulatorDashViewModel.MD5Hash != null && this.simulatorDashViewModel.MD5Hash.IsActive && this.simulatorDashViewModel.MD5Hash.UpdateValue(currentPoint, isLive))
        {
            this.simulatorDashViewModel.UpdateSettings(RawFileData.Auto, pcuDashInfo);
            needsRepaint = true;
        }

        if (needsRepaint || this.firstFramePending)
        {
            WorkQueue.Enqueue(GetDataId, currentPoint, isLive);
        }
        else
        {
            ProcessGetData(context, currentPoint, isLive);
        }
    }

    private void ProcessVerticalAlignmentChanged(IProcessorContext context, VerticalAlignment alignment)
    {
        this.verticalAlignment = alignment;
        WorkQueue.Enqueue(InvalidateId);
    }

    /// <summary>
    /// Stops mid-batch on cancellation without re-enqueuing, which ends the send loop. A full batch
    /// ends by re-enqueuing the current canDataResult, making the send continuous at the send
    /// throttler's rate.
    /// </summary>
    private void SendCanInstanceToSimulator(IProcessorContext context, IEnumerable<ICanInstance> canInstances)
    {
        foreach (ICanInstance canInstance in canInstances)
        {
            if (context.Token.IsCancellationRequested)
            {
                return;
            }

            // Reads the first 8 bytes of Message in machine byte order. BitConverter throws if the
            // message is shorter than 8 bytes.
            var data = BitConverter.ToUInt64(canInstance.Message, 0);

            this.pcuSimulator.SendCanMessage(1, canInstance.CanId, data, 8);
        }

        SendDataToSimulator();
    }

    private void SendDataToSimulator()
    {
        WorkQueue.Enqueue(SendDataToSimulatorId, this.canDataResult);
    }

    /// <summary>
    /// Anything but Left or Right, including Centre and undefined values, maps to Centre.
    /// </summary>
    private static HorizontalAlignment ToAlignment(AtlasHorizontalAlignment atlasHorizontalAlignment)
    {
        var alignment = HorizontalAlignment.Centre;
        switch (atlasHorizontalAlignment)
        {
            case AtlasHorizontalAlignment.Left:
                alignment = HorizontalAlignment.Left;
                break;
            case AtlasHorizontalAlignment.Right:
                alignment = HorizontalAlignment.Right;
                break;
        }

        return alignment;
    }

    /// <summary>
    /// Anything but Top or Bottom, including Centre and undefined values, maps to Centre.
    /// </summary>
    private static VerticalAlignment ToAlignment(AtlasVerticalAlignment atlasVerticalAlignment)
    {
        var alignment = VerticalAlignment.Centre;
        switch (atlasVerticalAlignment)
        {
            case AtlasVerticalAlignment.Top:
                alignment = VerticalAlignment.Top;
                break;
            case AtlasVerticalAlignment.Bottom:
                alignment = VerticalAlignment.Bottom;
                break;
        }

        return alignment;
    }

    /// <summary>
    /// Exposes the current GDI target's bitmap, size and graphics to Render. Its properties read
    /// through the object stored by the last Set call, so they are only usable after Set.
    /// </summary>
    private sealed class GdiGraphicsDetails : IGraphicsDetails
    {
        private IGdiGraphics gdiGraphics;

        public (HorizontalAlignment Horizontal, VerticalAlignment Vertical) Alignment { get; private set; }

        public (IntPtr BitmapAddress, int Stride) Bitmap => (this.gdiGraphics.BitmapStartAddress, this.gdiGraphics.BitmapStride);

        public (int Width, int Height) ClientExtents => (this.gdiGraphics.ClientDetails.PixelWidth, this.gdiGraphics.ClientDetails.PixelHeight);

        public System.Drawing.Graphics Graphics => this.gdiGraphics.Graphics;

        public void Set(IGdiGraphics gdiGraphics, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            this.gdiGraphics = gdiGraphics;
            this.Alignment = (horizontalAlignment, verticalAlignment);
        }
    }
}
