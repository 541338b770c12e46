using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    /// <summary>
    /// The dialog that resets the parameter models to their defaults.
    /// </summary>
    public interface IResetParameterModelWindow : IWindow
    {
    }
}
