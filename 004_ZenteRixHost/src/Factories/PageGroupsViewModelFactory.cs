/*
 * Creates page group view models. It gives every one the same context menu manager, session
 * service and dock site manager it was built with, plus the caller's page group and title
 * callback.
 */
namespace ZenteRix.Host.Factories
{
    using Api.Data.Sessions;
    using Api.Model;
    using Api.Presentation.Menu;
    using ZenteRix.Host.Interfaces.Docking;
    using ZenteRix.Host.Interfaces.Presentation;
    using ZenteRix.Host.ViewModels;
    using ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces;
    using System;
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    internal sealed class PageGroupsViewModelFactory : IPageGroupsViewModelFactory
    {
        #region Fields

        private readonly IAtlasDockSiteManager atlasDockSiteManager;
        private readonly IContextMenuManager contextMenuManager;
        private readonly ISessionService sessionService;
        #endregion

        #region Constructors

        public PageGroupsViewModelFactory(IContextMenuManager contextMenuManager, ISessionService sessionService, IAtlasDockSiteManager atlasDockSiteManager)
        {
            this.contextMenuManager = contextMenuManager;
            this.sessionService = sessionService;
            this.atlasDockSiteManager = atlasDockSiteManager;
        }

        #endregion

        #region IPageGroupsViewModelFactory Members

        /// <summary>
        /// Each call returns a new instance, but the three services are shared, so every page group
        /// view model built here sees the same session and docking state. The callback is passed
        /// through unchanged, so a null callback reaches the view model as null.
        /// </summary>
        public IPageGroupViewModel Create(PageGroup pageGroup, Action titleChangedCallback)
        {
            return new PageGroupViewModel(this.contextMenuManager, this.sessionService, this.atlasDockSiteManager, pageGroup, titleChangedCallback);
        }

        #endregion
    }
}
