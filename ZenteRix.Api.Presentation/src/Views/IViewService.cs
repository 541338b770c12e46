using System;
using System.Collections.Generic;
using Autofac.Core;

namespace ZenteRix.Api.Presentation.Views
{
    /// <summary>
    /// Pairs a view with its view model under a name, and opens the named window (one instance a name,
    /// owned by the host window; opening it again shows and brings forward the one
    /// already created, until it is closed).
    /// </summary>
    public interface IViewService
    {
        void Register<TView, TViewModel>(string name);

        void OpenWindow(string name);

        /// <summary>
        /// Opens the registered window with its view model resolved with these constructor arguments.
        /// </summary>
        void OpenWindow(string name, params Parameter[] viewModelParameters);

        /// <summary>
        /// Opens the registered window as a modal dialog, with its view model resolved with these constructor
        /// arguments; returns when the dialog is closed.
        /// </summary>
        void OpenDialogWindow(string name, params Parameter[] viewModelParameters);

        /// <summary>
        /// The view models of the windows opened here that are still open.
        /// </summary>
        IEnumerable<TViewModel> GetOpenViewModels<TViewModel>();

        /// <summary>
        /// Opens the registered window, or activates it when it is open.
        /// </summary>
        void OpenOrActivateWindow(string name);

        /// <summary>
        /// Opens the registered window with its view model resolved with these constructor arguments, or activates it when
        /// it is open; returns the window (null when none could be made).
        /// </summary>
        System.Windows.Window OpenOrActivateWindow(string name, params Parameter[] viewModelParameters);

        /// <summary>
        /// Closes the open windows whose view model is a <typeparamref name="TViewModel"/> that matches.
        /// </summary>
        void CloseOpenViewModels<TViewModel>(Func<TViewModel, bool> match);
    }
}
