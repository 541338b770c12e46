using ZenteRix.Api.Core;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A view model of a window of the workbook's layout (page, display, tool window), known by its scope
    /// identity.
    /// </summary>
    public interface IScopedActiveViewModel : IViewModel
    {
        IScopeIdentity ScopeIdentity { get; }

        string Title { get; set; }

        /// <summary>
        /// Whether the window may close together with its child windows; a view model may ask the user.
        /// </summary>
        bool ShouldCloseWithChildren();
    }
}
