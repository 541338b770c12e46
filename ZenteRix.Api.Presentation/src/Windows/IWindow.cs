using System;
using System.Windows;
using System.Windows.Threading;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Api.Presentation.Windows
{
    /// <summary>
    /// A top-level window that the view factory creates; the actions run when it has loaded and when it has
    /// closed.
    /// </summary>
    public interface IWindow : IView
    {
        event EventHandler Closed;

        Action LoadedAction { get; set; }

        Action ClosedAction { get; set; }

        Dispatcher Dispatcher { get; }

        double Height { get; set; }

        double Left { get; set; }

        Window Owner { get; set; }

        string Title { get; }

        double Top { get; set; }

        double Width { get; set; }

        WindowState WindowState { get; set; }

        bool Activate();

        void Close();

        void Show();

        bool? ShowDialog();
    }
}
