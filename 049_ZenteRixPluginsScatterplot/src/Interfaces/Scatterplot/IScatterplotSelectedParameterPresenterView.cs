using ZenteRix.Api.Presentation.ParameterBrowser;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// The parameter browser view that shows the scatterplot's display sets.
    /// </summary>
    public interface IScatterplotSelectedParameterPresenterView : ISelectedParameterPresenterView
    {
    }
}
