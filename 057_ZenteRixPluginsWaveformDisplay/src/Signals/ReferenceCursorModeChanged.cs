using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.WaveformDisplay.Signals
{
    /// <summary>
    /// Signal used to indicate that <see cref="Data.Sessions.ICompositeSessionContainerController.ReferenceCursorMode"/> has been updated
    /// </summary>
    public class ReferenceCursorModeChanged : SignalBase<bool>
    {
        /// <summary>
        /// Carries the new reference cursor mode as its data.
        /// </summary>
        public ReferenceCursorModeChanged(bool data)
            : base(data)
        {
        }
    }
}
