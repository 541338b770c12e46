using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Presentation.Signals
{
    /// <summary>
    /// Asks the host to apply the named theme.
    /// </summary>
    public sealed class ThemeChangeRequest : SignalBase<string>
    {
        public ThemeChangeRequest(string themeName)
            : base(themeName)
        {
        }
    }
}
