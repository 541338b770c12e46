/*
 * Handles the end of a redraw task in the scene context. A completion whose task ID isn't current
 * is ignored. When the redraw was NotPerformed, the in-flight request is merged back into the
 * pending one so that it is drawn again. Otherwise, if the graphics context has a border, the
 * frame properties are captured and a cursor-value update is flagged.
 */
using System;

using ZenteRix.Graphics.Api;
using ZenteRix.Plugins.WaveformDisplay.Graphics;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class RedrawComplete : UpdateLoopSignalBase<RedrawComplete, WaveformSceneUpdateContext>
    {
        public RedrawComplete(Guid taskId, InvalidationStatus status)
        {
            this.TaskId = taskId;
            this.Status = status;
        }

        public InvalidationStatus Status { get; }

        public Guid TaskId { get; }

        public override bool Execute(WaveformSceneUpdateContext context)
        {
            if (context.CurrentRequestRedrawTaskId != this.TaskId)
            {
                return true;
            }

            if (this.Status == InvalidationStatus.NotPerformed)
            {
                bool clearDisplay = context.MostRecentRequestRedrawSignal?.ClearDisplay ?? false;
                bool sendLegendData = context.MostRecentRequestRedrawSignal?.SendLegendData ?? false;

                // Relies on CurrentRequestRedrawSignal being set whenever the task ID matches.
                // Example: pending (false, true) merged with in-flight (true, false) gives (true,
                // true).
                context.MostRecentRequestRedrawSignal =
                    new RequestRedraw(clearDisplay || context.CurrentRequestRedrawSignal.ClearDisplay, sendLegendData || context.CurrentRequestRedrawSignal.SendLegendData);
            }
            else
            {
                if (context.GraphicsContext.Border != null)
                {
                    context.LastRenderedFrameProperties = new FrameProperties(context.GraphicsContext, context.ClientDetails);
                    context.Updates |= UpdateMode.CursorValue;
                }
            }

            // Clearing both the in-flight signal and the task ID frees the slot for the next
            // redraw.
            context.CurrentRequestRedrawSignal = null;
            context.CurrentRequestRedrawTaskId = Guid.Empty;
            return true;
        }
    }
}
