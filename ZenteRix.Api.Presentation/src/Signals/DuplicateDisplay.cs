using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// Asks the page that holds the display (its parent) to add a copy of it.
    /// </summary>
    public sealed class DuplicateDisplay : SignalBase<Display>
    {
        public DuplicateDisplay(Display display)
            : base(display)
        {
        }
    }
}
