using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Views
{
    /// <summary>
    /// The dashboard grid view shown in the dashboard tool window.
    /// </summary>
    internal interface IDashboardView : IView
    {
    }
}
