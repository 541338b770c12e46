using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks for a copy of the page.
    /// </summary>
    public sealed class DuplicatePage : SignalBase<Page>
    {
        public DuplicatePage(Page page)
            : base(page)
        {
        }
    }
}
