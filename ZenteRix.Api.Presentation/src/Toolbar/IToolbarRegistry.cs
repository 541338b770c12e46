using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ZenteRix.Api.Presentation.Toolbar
{
    /// <summary>
    /// Registers toolbar buttons into toolbars named by their category.
    /// </summary>
    public interface IToolbarRegistry
    {
        void Register(Guid identifier, ICommand command, Uri smallIcon, string toolbarCategory, string relativeCommandText, string tooltip = null);

        /// <summary>
        /// The toolbars, in the order their first button was registered.
        /// </summary>
        /// <summary>
        /// A plug-in's own button (category and text taken from the plug-in's identifier), with an optional tooltip.
        /// </summary>
        void Register(Guid identifier, ICommand command, Uri smallIcon, string toolTipText = null);

        IEnumerable<IToolbarContainerViewModel> RetrieveAll();
    }
}
