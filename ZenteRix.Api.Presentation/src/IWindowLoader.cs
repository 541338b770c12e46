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
        /// Shows the error filter window through the error filter plug-in, when that plug-in is initialised.
        /// </summary>
        void ShowErrorFilterWindow();

        /// <summary>
        /// Shows the event filter window through the event filter plug-in, when that plug-in is initialised.
        /// </summary>
        void ShowEventFilterWindow();

        /// <summary>
        /// Shows the parameter properties window for the parameters selected on the active display.
        /// </summary>
        void ShowParameterProperties();
    }
}
