using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The payload is the removed set's controller itself.
    /// </summary>
    public sealed class CompositeSessionContainerRemoved : SignalBase<ICompositeSessionContainerController>
    {
        public CompositeSessionContainerRemoved(ICompositeSessionContainerController compositeSessionContainerController)
            : base(compositeSessionContainerController)
        {
        }
    }
}
