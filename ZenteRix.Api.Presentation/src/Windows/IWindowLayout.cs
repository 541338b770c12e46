using System.Windows;

namespace ZenteRix.Api.Presentation.Windows
{
    /// <summary>
    /// The place, size and state of a window, as a view model bound to the window holds them.
    /// </summary>
    public interface IWindowLayout
    {
        double Height { get; set; }

        double Left { get; set; }

        double Top { get; set; }

        double Width { get; set; }

        WindowState WindowState { get; set; }
    }
}
