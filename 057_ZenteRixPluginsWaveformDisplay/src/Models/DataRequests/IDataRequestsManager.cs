/*
 * Declares a disposable manager that issues data requests for a composite session container, in
 * normal or left-to-right form, and exposes DataResultChanged for results. Update is driven with
 * elapsed time and the generic x-axis flag. The throttle interval, maximum update interval,
 * left-to-right flag and x-axis mapping are settable state.
 */
using System;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRequests
{
    internal interface IDataRequestsManager : IDisposable
    {
        event EventHandler<DataResultChangedEventArgs> DataResultChanged;

        TimeSpan DataRequestsMaximumUpdateInterval { get; set; }
        int ThrottleDataRequestsCurrentInterval { get; set; }
        bool IsLeftToRight { get; set; }
        
        IXAxisMappingInstance XAxisMappingInstance { get; set; }

        void ClearPendingUpdates();
        void MakeDataRequests(ICompositeSessionContainerController compositeSessionContainerController);
        void MakeDataRequestsForParameterSetControllersNow(ValidatedRequestData lastKnownRequestData);
        void MakeLeftToRightDataRequests(ICompositeSessionContainerController compositeSessionContainerController);
        void Update(TimeSpan elapsedTime, bool inGenericXAxisMode);
    }
}
