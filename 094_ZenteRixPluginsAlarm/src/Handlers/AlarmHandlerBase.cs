/*
 * Base for signal handlers. A subclass stores its bus subscription in Subscription, and disposal
 * releases it if it was set.
 */
using ZenteRix.Api.Core.System;
using System;

namespace ZenteRix.Plugins.Alarm.Handlers
{
    internal abstract class AlarmHandlerBase : DisposableBase
    {
        protected IDisposable Subscription;

        protected override void OnDisposeManagedResources()
        {
            Subscription?.Dispose();
        }
    }
}
