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

        /// <summary>
        /// Registers a display properties view model under the name that displays give as their
        /// DisplayPropertiesViewName (it has no view of its own: the property grid shows it).
        /// </summary>
        void RegisterDisplayPropertiesViewModel<TPropertiesViewModel>(string name);

        /// <summary>
        /// Registers a parameter properties view model under the name that displays give as their ParameterPropertiesViewName.
        /// </summary>
        void RegisterParameterPropertiesViewModel<TPropertiesViewModel>(string name);

        IViewRegistration GetRegistration(string name);

        void RegisterHostWindow(IWindow hostWindow);

        void SetHostWindowOn(IWindow window);
    }
}
