/*
 * Contract for the component that requests scatterplot data. It holds the sampling mode, the fixed
 * frequency, the fixed sample count, a maximum request interval and a composite session container,
 * and it takes refresh requests for a data range. Its factory needs both the display-set provider
 * and the parameter-set provider.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    internal interface IScatterplotDataController : IUpdateable
    {
        TimeSpan DataRequestsMaximumUpdateInterval { get; set; }

        ScatterplotDataPointMode DataPointMode { get; set; }

        double FixedFrequencyHertz { get; set; }

        int FixedSampleCount { get; set; }

        ICompositeSessionContainerController CompositeSessionContainer { get; set; }

        bool IsShutdown { get; set; }

        void RequestDataRefresh(IDataRange timebase);
    }

    internal interface IScatterplotDataControllerFactory
    {
        IScatterplotDataController Create(IScatterplotDisplaySetProvider displaySetProvider, IParameterSetProvider parameterSetProvider);
    }
}
