using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// Asks the host to show a plug-in's tool window, creating it when it is not in the layout yet.
    /// </summary>
    public sealed class ShowToolWindow : SignalBase<ToolWindowDetails>
    {
        public ShowToolWindow(ToolWindowDetails data)
            : base(data)
        {
        }
    }
}
