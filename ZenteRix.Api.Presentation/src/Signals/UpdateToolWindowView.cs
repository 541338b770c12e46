using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// Gives an existing tool window a new view.
    /// </summary>
    public sealed class UpdateToolWindowView : SignalBase<ToolWindowDetails>
    {
        public UpdateToolWindowView(ToolWindowDetails data)
            : base(data)
        {
        }
    }
}
