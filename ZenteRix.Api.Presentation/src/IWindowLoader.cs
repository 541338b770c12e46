using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// Creates a registered window by name and shows it.
    /// </summary>
    public interface IWindowLoader
    {
        IWindow Load(string windowName);
    }
}
