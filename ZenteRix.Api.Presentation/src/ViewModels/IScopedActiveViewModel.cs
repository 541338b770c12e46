using System;
using ZenteRix.Api.Core;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A view model of a window of the workbook's layout (page, display, tool window), known by its scope
    /// identity once initialised.
    /// </summary>
    public interface IScopedActiveViewModel : IViewModel, IActiveViewModel, IDisposable
    {
        /// <summary>
        /// Replaced when the window moves to another parent.
        /// </summary>
        IScopeIdentity ScopeIdentity { get; set; }

        bool IsOpen { get; set; }

        bool IsSelected { get; set; }

        /// <summary>
        /// Whether the view model's display retrieves data (false while it is hidden or closed).
        /// </summary>
        bool ShouldRetrieveData { get; set; }

        /// <summary>
        /// Takes the identity and title from the model; call once the model is set.
        /// </summary>
        void Initialise();

        /// <summary>
        /// Whether the window may close together with its child windows; a view model may ask the user.
        /// </summary>
        bool ShouldCloseWithChildren();
    }
}
