using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The user started dragging the offset of the composite session.
    /// </summary>
    public sealed class DragSessionOffsetStart : SignalBase<ICompositeSessionController>
    {
        public DragSessionOffsetStart(ICompositeSessionController compositeSessionController)
            : base(compositeSessionController)
        {
        }
    }
}
