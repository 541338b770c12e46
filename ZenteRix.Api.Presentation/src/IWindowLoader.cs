using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// Creates a registered window by name and shows it.
    /// </summary>
    public interface IWindowLoader
    {
        IWindow Load(string windowName);

        /// <summary>
        /// Shows the error filter window (registered by the error filter display as "ErrorFilterWindow").
        /// </summary>
        IWindow ShowErrorFilterWindow();

        /// <summary>
        /// Shows the event filter window (registered by the event filter display as "EventFilterWindow").
        /// </summary>
        IWindow ShowEventFilterWindow();
    }
}
