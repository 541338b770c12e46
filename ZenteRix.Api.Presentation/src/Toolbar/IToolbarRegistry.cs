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

        /// <summary>
        /// As <see cref="Register(Guid, ICommand, Uri, string, string, string)"/> with the command resolved from the program's
        /// container.
        /// </summary>
        void Register<TCommand>(Guid identifier, Uri smallIcon, string toolbarCategory, string relativeCommandText, string tooltip = null)
            where TCommand : ICommand =>
            Register(identifier, ServiceLocator.Resolve<TCommand>(), smallIcon, toolbarCategory, relativeCommandText, tooltip);

        IEnumerable<IToolbarContainerViewModel> RetrieveAll();
    }
}
