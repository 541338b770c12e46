namespace ZenteRix.Api.Presentation.Windows
{
    /// <summary>
    /// The program's main window, registered as "MainWindow".
    /// </summary>
    public interface IMainWindow : IWindow
    {
    }
}
