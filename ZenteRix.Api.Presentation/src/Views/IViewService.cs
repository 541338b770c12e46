using System;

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
        /// Closes the open windows whose view model is a <typeparamref name="TViewModel"/> that matches.
        /// </summary>
        void CloseOpenViewModels<TViewModel>(Func<TViewModel, bool> match);
    }
}
