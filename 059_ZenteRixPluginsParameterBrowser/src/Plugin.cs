/*
 * Adds a Parameter Browser entry to the host application and opens its window on request.
 * Initialise sets the names, maps a view name to the window and view-model interfaces in the view
 * registry, and adds a toolbar button whose command calls Show. Show asks the view factory for the
 * window under that same name, gives it a host window and shows it, or logs an error and stops if
 * no view comes back. Show therefore depends on Initialise having run first, because the view
 * mapping is only registered there.
 */
using System;
using System.Windows;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.ParameterBrowser.Interfaces;
using ZenteRix.Plugins.ParameterBrowser.Properties;

namespace ZenteRix.Plugins.ParameterBrowser
{
    /// <summary>
    /// Represents what is loaded by the plugin loader.
    /// </summary>
    internal sealed class Plugin : AtlasPluginBase, IAtlasParameterBrowserPlugin
    {
        #region Fields

        /// <summary>
        /// Key used both to register the view in Initialise and to create it in Show; the two uses
        /// must stay identical.
        /// </summary>
        private const string                    ParameterBrowserWindowViewName = "ParameterBrowserWindow";
        private readonly ILogger                logger;
        private readonly IToolbarRegistry       toolbarRegistry;
        private readonly IViewFactory           viewFactory;
        private readonly IViewRegistry          viewRegistry;
        /// <summary>
        /// Fixed identifier returned by Identifier and passed to the toolbar registry, which ties
        /// the toolbar entry to this plugin.
        /// </summary>
        private static readonly Guid            UniqueId = new Guid("45413618-B15B-4EE9-A011-B04A35123AA2");

        #endregion Fields

        #region Constructors

        public Plugin(ILogger logger,
                      IViewRegistry viewRegistry,
                      IViewFactory viewFactory,
                      IToolbarRegistry toolbarRegistry,
                      IPluginVersion pluginVersion,
                      IAssemblyInfoProvider assemblyInfoProvider)
            : base(pluginVersion, assemblyInfoProvider)
        {
            this.logger = logger;
            this.viewRegistry = viewRegistry;
            this.viewFactory = viewFactory;
            this.toolbarRegistry = toolbarRegistry;
        }

        #endregion Constructors

        #region IAtlasPlugin Members

        public override Guid Identifier => UniqueId;

        /// <summary>
        /// Name and DisplayName stay null until Initialise assigns them.
        /// </summary>
        public override string Name { get; protected set; }

        public override string DisplayName { get; protected set; }

        public override void Initialise()
        {
            this.logger.Debug("Initialising Parameter Browser");

            this.Name = "Parameter Browser";
            this.DisplayName = "Parameter Browser";

            // Registers the mapping that CreateView in Show looks up by the same name.
            this.viewRegistry.RegisterView(ParameterBrowserWindowViewName, typeof(IParameterBrowserWindow), typeof(IParameterBrowserViewModel));
                
            // Each toolbar click runs Show through the DelegateCommand.
            this.toolbarRegistry.Register(this.Identifier, 
                                          new DelegateCommand(Show),
                                          new Uri("pack://application:,,,/ZenteRix.Plugins.ParameterBrowser;component/Resources/Images/MetroDark/ParameterBrowser16x16.png"), "DataSource", string.Empty,
                                          Resources.ToolTipParameterBrowserToolbar);
        }

        #endregion IAtlasPlugin Members
        
        #region IAtlasParameterBrowserPlugin Members
        
        public void Show()
        {
            var parameterBrowserWindow = this.viewFactory.CreateView<IParameterBrowserWindow>(ParameterBrowserWindowViewName);
            
            // A null view ends the call after logging, so nothing is shown and no exception
            // reaches the toolbar command.
            if(parameterBrowserWindow is null)
            {
                this.logger.Error("Failed to create view for the Parameter Browser.");
                return;
            }
                
            // The host window is set before ShowAndActivate so the window already has its host
            // when it first appears.
            viewRegistry.SetHostWindowOn(parameterBrowserWindow);
            parameterBrowserWindow.ShowAndActivate();
            
        }
        #endregion IAtlasParameterBrowserPlugin Members
    }
}
