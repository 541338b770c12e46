namespace ZenteRix.Api.Presentation.Windows
{
    /// <summary>
    /// Creates a registered window by name and shows it.
    /// </summary>
    public interface IWindowLoader
    {
        IWindow Load(string windowName);
    }
}
