using System;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.Navigation
{
    public interface INavigationService
    {
        /// <summary>
        /// Shows the page with the identifier.
        /// </summary>
        void Navigate(Guid pageId);
    }
}
