using System;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Api.Presentation.Views
{
    /// <summary>
    /// Views by name, for the view factory, and the program's host window, which owns the windows it opens.
    /// </summary>
    public interface IViewRegistry
    {
        void RegisterView(string name, Type viewInterface, Type viewModelInterface);

        IViewRegistration GetRegistration(string name);

        void RegisterHostWindow(IWindow hostWindow);

        void SetHostWindowOn(IWindow window);
    }
}
