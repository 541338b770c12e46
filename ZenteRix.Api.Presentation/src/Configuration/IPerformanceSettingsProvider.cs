using ZenteRix.Api.Core;

namespace ZenteRix.Api.Presentation.Configuration
{
    /// <summary>
    /// The user's performance settings, among them how the displays' graphics are drawn.
    /// </summary>
    public interface IPerformanceSettingsProvider
    {
        RendererType GetRendererType();
    }
}
