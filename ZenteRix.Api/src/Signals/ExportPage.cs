using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// Asks to export a page to a file.
    /// </summary>
    public sealed class ExportPage : SignalBase<ExportPageData>
    {
        public ExportPage(ExportPageData data)
            : base(data)
        {
        }
    }
}
