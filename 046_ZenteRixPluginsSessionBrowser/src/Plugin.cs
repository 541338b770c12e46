/*
 * Hooks the session browser into the host application. The constructor passes the version and
 * assembly info to the base class and keeps the other services; nothing is registered until the
 * host calls Initialise. Initialise adds a toolbar button, a menu entry and a Ctrl+L shortcut, all
 * running ShowSessionBrowserWindowCommand. It also registers the browser window, the recorder
 * editor window, the data source presenter, the default settings and the settings page, using the
 * base class Identifier as the owner key where a registry asks for one.
 */
using System;

using ZenteRix.Api;
using ZenteRix.Api.Plugins;
using ZenteRix.Plugins.SessionBrowser.Commands;
using ZenteRix.Plugins.SessionBrowser.Properties;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.ViewModels;
using ZenteRix.Plugins.SessionBrowser.Views;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Api.Presentation.Views;
using System.Windows.Input;

namespace ZenteRix.Plugins.SessionBrowser
{
    /// <summary>
    /// The plugin class.
    /// </summary>
    /// <seealso cref="AtlasAssemblyPluginBase" />
    internal sealed class Plugin : AtlasAssemblyPluginBase
    {
        /// <summary>
        /// Host services set once in the constructor and read only by Initialise.
        /// </summary>
        private readonly IConfigurationViewRegister configurationViewRegister;
        private readonly ISessionBrowserConfigurationService sessionBrowserConfiguration;
        private readonly IDataSourcePresenterService dataSourcePresenterService;
        private readonly IKeyActionService keyActionService;
        private readonly IMenuRegistry menuRegistry;
        private readonly IToolbarRegistry toolbarRegistry;
        private readonly IViewRegistry viewRegistry;
        private readonly IViewService viewService;

        /// <summary>
        /// Initializes a new instance of the <see cref="Plugin"/> class.
        /// </summary>
        /// <param name="viewService">The view service.</param>
        /// <param name="viewRegistry">The view registry.</param>
        /// <param name="toolbarRegistry">The toolbar registry.</param>
        /// <param name="menuRegistry">The menu registry.</param>
        /// <param name="keyActionService">The key action service.</param>
        /// <param name="dataSourcePresenterService">The data source presenter service.</param>
        /// <param name="pluginVersion">The plugin version.</param>
        /// <param name="assemblyInfoProvider">The assembly information provider.</param>
        /// <param name="configurationViewRegister">The configuration view register.</param>
        /// <param name="sessionBrowserConfiguration">The session browser configuration service.</param>
        public Plugin(
          IViewService viewService,
          IViewRegistry viewRegistry,
          IToolbarRegistry toolbarRegistry,
          IMenuRegistry menuRegistry,
          IKeyActionService keyActionService,
          IDataSourcePresenterService dataSourcePresenterService,
          IPluginVersion pluginVersion,
          IAssemblyInfoProvider assemblyInfoProvider,
          IConfigurationViewRegister configurationViewRegister,
          ISessionBrowserConfigurationService sessionBrowserConfiguration)
            : base(pluginVersion, assemblyInfoProvider)
        {
            // pluginVersion and assemblyInfoProvider go only to the base constructor; the
            // remaining services are stored here for Initialise.
            this.viewService = viewService;
            this.viewRegistry = viewRegistry;
            this.toolbarRegistry = toolbarRegistry;
            this.menuRegistry = menuRegistry;
            this.keyActionService = keyActionService;
            this.dataSourcePresenterService = dataSourcePresenterService;
            this.configurationViewRegister = configurationViewRegister;
            this.sessionBrowserConfiguration = sessionBrowserConfiguration;
        }

        /// <summary>
        /// Handles plugin initialisation.
        /// </summary>
        public override void Initialise()
        {
            // WPF pack URI for the toolbar icon, a resource in the platform presentation assembly
            // rather than in this plugin.
            Uri source = new("pack://application:,,,/ZenteRix.Platform.Presentation.Wpf;component/Resources/SessionBrowser16x16.png");
            // The command is given as a type argument, not an instance; PluginModule registers
            // ShowSessionBrowserWindowCommand with the container.
            this.toolbarRegistry.Register<ShowSessionBrowserWindowCommand>(this.Identifier, source, "DataSource", string.Empty, Resources.ToolTipSessionBrowserToolbar);
            // The "CTRL + L" text is a plain string passed to the menu, separate from the real key
            // binding on the next line, so the two must be changed together.
            this.menuRegistry.Register<ShowSessionBrowserWindowCommand>(this.Identifier, "CTRL + L", 100, Resources.MenuViewTitle, Resources.MenuViewSessionBrowser);
            this.keyActionService.RegisterCommand<ShowSessionBrowserWindowCommand>(this.Identifier, Key.L, ModifierKeys.Control);
            // Links the name "SessionBrowserWindow" to the window interface and its view model;
            // PluginModule registers both with RegisterSingleInstance.
            this.viewRegistry.RegisterView("SessionBrowserWindow", typeof(ISessionBrowserWindow), typeof(SessionBrowserViewModel));
            // Pairs the recorder editor window with its view model under the RecorderWindow layout
            // category; PluginModule registers both with RegisterType.
            this.viewService.Register<RecorderEditorWindow, RecorderEditorViewModel>(LayoutSettingCategories.RecorderWindow);
            this.dataSourcePresenterService.Register<IDataSourceSessionSummariesView, IDataSourceSessionSummariesViewModel>(Constants.DataConnectionDataSourceTypeId);
            // Default settings are registered before the settings page that edits them is added on
            // the next line.
            this.sessionBrowserConfiguration.RegisterDefaultSettings();
            this.configurationViewRegister.RegisterPlugin<SessionBrowserConfigurationView, SessionBrowserConfigurationViewModel>(Resources.SettingsSubCategorySessionBrowser);
        }
    }

}
