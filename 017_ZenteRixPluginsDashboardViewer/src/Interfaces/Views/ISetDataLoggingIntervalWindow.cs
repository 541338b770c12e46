using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Views
{
    /// <summary>
    /// The modal window that sets the data logging rate; its DataContext is the interval view
    /// model, and ShowDialog returns true only when the user confirms.
    /// </summary>
    internal interface ISetDataLoggingIntervalWindow : IView
    {
        bool? ShowDialog();
    }
}
