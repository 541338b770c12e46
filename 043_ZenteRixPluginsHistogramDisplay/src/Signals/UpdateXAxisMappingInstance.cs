/*
 * Signal carrying a new X axis mapping instance and whether generic X axis mode is on. Its id is
 * UpdateGenericXAxisAdapterId, not one named after the class.
 */
using System;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class UpdateXAxisMappingInstance : ISignal
    {
        public UpdateXAxisMappingInstance(IXAxisMappingInstance xAxisMappingInstance, bool inGenericXAxisMode)
        {
            XAxisMappingInstance = xAxisMappingInstance;
            InGenericXAxisMode = inGenericXAxisMode;
        }
        public Guid SignalId => SignalIds.UpdateGenericXAxisAdapterId;
        public IXAxisMappingInstance XAxisMappingInstance { get; }
        public bool InGenericXAxisMode { get; }
    }
}
