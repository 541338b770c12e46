/*
 * Coalesces redraw requests: each executed signal ORs its flags into the context's pending
 * RequestRedraw, so that several requests made between redraws become a single request.
 */
using ZenteRix.Plugins.WaveformDisplay.Graphics;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class RequestRedraw : UpdateLoopSignalBase<RequestRedraw, WaveformSceneUpdateContext>
    {
        public RequestRedraw(bool clearDisplay, bool sendLegendData)
        {
            this.ClearDisplay = clearDisplay;
            this.SendLegendData = sendLegendData;
        }

        public bool ClearDisplay { get; }

        public bool SendLegendData { get; }

        public override bool Execute(WaveformSceneUpdateContext context)
        {
            // If SendLegendData is true, ensure it is still true after the combination
            bool clearDisplay = context.MostRecentRequestRedrawSignal?.ClearDisplay ?? false;
            bool sendLegendData = context.MostRecentRequestRedrawSignal?.SendLegendData ?? false;
            
            // A new combined instance is stored because the flags are read-only. Example: pending
            // (true, false) plus this (false, true) gives (true, true); with no pending request,
            // this signal's flags are copied unchanged.
            context.MostRecentRequestRedrawSignal = new RequestRedraw(clearDisplay || this.ClearDisplay, sendLegendData || this.SendLegendData);
            return true;
        }
    }
}
