using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.F1Timeline.Interfaces
{
    /// <summary>
    /// The configuration page of the session details defaults.
    /// </summary>
    public interface ISessionDetailsDefaultsConfigurationView : IView
    {
    }
}
