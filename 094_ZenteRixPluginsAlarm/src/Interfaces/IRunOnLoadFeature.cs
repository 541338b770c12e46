/*
 * Declares disposable callbacks for when a composite session has been loaded and for when it is
 * being removed.
 */
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IRunOnLoadFeature : IDisposable
{
    void OnCompositeSessionLoaded(ICompositeSessionController compositeSessionController);
    void OnCompositeSessionRemoving(ICompositeSessionController compositeSessionController);
}
