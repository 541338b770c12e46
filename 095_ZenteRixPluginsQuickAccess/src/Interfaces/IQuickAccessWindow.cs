using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.QuickAccess.Interfaces
{
    /// <summary>
    /// The Quick Access window as the view factory creates it; its DataContext is the Quick Access view model.
    /// </summary>
    public interface IQuickAccessWindow : IView
    {
    }
}
