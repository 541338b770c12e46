using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// Asks the selected page to add a copy of a display from the clipboard.
    /// </summary>
    public sealed class PasteDisplay : SignalBase<Display>
    {
        public PasteDisplay(Display display)
            : base(display)
        {
        }
    }
}
