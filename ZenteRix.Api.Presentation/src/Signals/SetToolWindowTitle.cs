using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// Renames a tool window.
    /// </summary>
    public sealed class SetToolWindowTitle : SignalBase<SetToolWindowTitleDetails>
    {
        public SetToolWindowTitle(SetToolWindowTitleDetails data)
            : base(data)
        {
        }
    }
}
