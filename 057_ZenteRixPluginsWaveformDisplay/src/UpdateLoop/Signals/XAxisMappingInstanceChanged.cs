/*
 * Replaces the x-axis mapping instance held on the data-requests context with the one carried by
 * the signal, storing it exactly as given.
 */
using ZenteRix.Api.AxisMapping;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;

namespace ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals
{
    internal sealed class XAxisMappingInstanceChanged : UpdateLoopSignalBase<XAxisMappingInstanceChanged, DataRequestsUpdateContext>
    {
        public XAxisMappingInstanceChanged(IXAxisMappingInstance xAxisMappingInstance)
        {
            this.XAxisMappingInstance = xAxisMappingInstance;
        }

        public IXAxisMappingInstance XAxisMappingInstance { get; }

        public override bool Execute(DataRequestsUpdateContext context)
        {
            context.XAxisMappingInstance = this.XAxisMappingInstance;
            return true;
        }
    }
}
