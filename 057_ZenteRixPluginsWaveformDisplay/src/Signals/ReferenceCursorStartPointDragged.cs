using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.WaveformDisplay.Signals
{
    /// <summary>
    /// Signal used to indicate that <see cref="ICompositeSessionContainerController.ReferenceCursorStartPoint"/> has been updated as a result of dragging
    /// Signal.SessionController contains the <see cref="ICompositeSessionContainerController"/> that the reference cursor start point was dragged against.
    /// </summary>
    public class ReferenceCursorStartPointDragged : SignalBase<ICompositeSessionContainerController>
    {
        /// <summary>
        /// The data is the container controller whose start point was dragged.
        /// </summary>
        public ReferenceCursorStartPointDragged(ICompositeSessionContainerController compositeSessionContainerController)
            : base(compositeSessionContainerController)
        {
        }
    }
}
