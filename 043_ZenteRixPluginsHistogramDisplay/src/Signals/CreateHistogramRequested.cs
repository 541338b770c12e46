/*
 * Signal asking for a histogram to be created. It carries the parameter controller and X axis
 * mapping instance given to its constructor, both stored as passed with no null check.
 */
using System;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal sealed class CreateHistogramRequested : ISignal
    {
        public CreateHistogramRequested(IParameterController parameterController, IXAxisMappingInstance xAxisMappingInstance)
        {
            ParameterController = parameterController;
            XAxisMappingInstance = xAxisMappingInstance;
        }
        public IXAxisMappingInstance XAxisMappingInstance { get; }
        public IParameterController ParameterController { get; }
        public Guid SignalId => SignalIds.CreateHistogramRequestedId;
    }
}
