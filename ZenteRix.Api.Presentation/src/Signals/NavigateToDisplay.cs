using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// Asks the host to bring a display forward and select a parameter on it.
    /// </summary>
    public sealed class NavigateToDisplay : SignalBase<NavigateToDisplayDetails>
    {
        public NavigateToDisplay(NavigateToDisplayDetails data)
            : base(data)
        {
        }
    }
}
