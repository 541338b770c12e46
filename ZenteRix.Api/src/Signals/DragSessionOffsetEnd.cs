using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The user stopped dragging a session offset in the set.
    /// </summary>
    public sealed class DragSessionOffsetEnd : SignalBase<CompositeSessionContainerIdentifier>
    {
        public DragSessionOffsetEnd(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
            : base(compositeSessionContainerIdentifier)
        {
        }
    }
}
