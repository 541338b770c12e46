/*
 * Instance wrapper, used through ITimebaseHelperAdapter, that forwards fastest-lap navigation to
 * the static TimebaseHelper without a post operation.
 */
using System.Diagnostics.CodeAnalysis;

using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Plugins.F1Timeline.Helpers
{
    [ExcludeFromCodeCoverage]
    internal class TimebaseHelperAdapter : ITimebaseHelperAdapter
    {
        public void MoveToFastestLap(IDispatcherSchedulerProvider schedulerProvider, ICompositeSessionController session)
        {
            TimebaseHelper.MoveToFastestLap(schedulerProvider, session, null);
        }
    }
}
