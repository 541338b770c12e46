namespace ZenteRix.Api.Presentation.Windows
{
    /// <summary>
    /// The window shown while the program starts, registered as "SplashScreenWindow".
    /// </summary>
    public interface ISplashScreenWindow : IWindow
    {
    }
}
