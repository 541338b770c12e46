/*
 * Declares a disposable manager for EOS statistic requests. It issues requests for a container and
 * has notification methods for container, data-source and generic x-axis mode changes.
 * EosStatisticsCompleted reports finished statistics, and ShouldRetrieveData acts as a settable
 * switch.
 */
using System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRequests
{
    public interface IEosDataRequestsManager : IDisposable
    {
        event EventHandler<EosStatisticsCompletedEventArgs> EosStatisticsCompleted;

        bool ShouldRetrieveData { get; set; }

        void MakeEosDataRequests(ICompositeSessionContainerController compositeSessionContainerController);
        void OnCompositeSessionContainerChanged(ICompositeSessionContainerController compositeSessionContainerController);
        void OnParameterControllerUnderlyingDataSourceChanged(IParameterController parameterController);
        void UpdateInGenericXAxisMode(bool inGenericXAxisMode);
    }
}
