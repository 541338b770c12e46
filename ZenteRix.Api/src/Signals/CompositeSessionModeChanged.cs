using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The mode of a composite session (of a set) changed.
    /// </summary>
    public sealed class CompositeSessionModeChanged : SignalBase<CompositeSessionControllerEventArgs>
    {
        public CompositeSessionModeChanged(CompositeSessionControllerEventArgs details)
            : base(details)
        {
        }
    }
}
