/*
 * One-method adapter that moves a composite session to its fastest lap, given a dispatcher
 * scheduler provider.
 */
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Plugins.F1Timeline.Helpers
{
    internal interface ITimebaseHelperAdapter
    {
        void MoveToFastestLap(IDispatcherSchedulerProvider schedulerProvider, ICompositeSessionController session);
    }
}
