/*
 * Registers the error display with the host application once the plugin is initialised. The
 * constructor keeps four registries and passes the version, assembly info, licence service and
 * licence option to the licensed base class. Initialise runs the base initialisation first and
 * then RegisterDisplay. RegisterDisplay records the view and view model pair, a menu entry, a
 * hidden toolbar entry, a display-properties key handler, the properties view model and a default
 * selected-parameter presenter, most of them keyed by the plugin's Name.
 */
using System.ComponentModel.Composition;
using Autofac;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.ErrorDisplay.Interfaces;
using ZenteRix.Plugins.ErrorDisplay.Properties;
using ZenteRix.Plugins.ErrorDisplay.ViewModels;
using ZenteRix.Plugins.ErrorDisplay.Views;

namespace ZenteRix.Plugins.ErrorDisplay
{
    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
    {
        #region Constants

        private const string ErrorDisplayIconUri = "pack://application:,,,/ZenteRix.Plugins.ErrorDisplay;component/Resources/Images/MetroDark/ErrorDisplay16x16.png";

        #endregion
        private readonly IDisplayRegistry displayRegistry;
        private readonly IKeyActionService keyActionService;
        private readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;
        private readonly IViewRegistry viewRegistry;
        /// <summary>
        /// Hides the base member of the same name, and is the value the constructor hands to the
        /// base class as the licence option.
        /// </summary>
        new const string PluginLicenceOption = "Error";

        public Plugin(IDisplayRegistry displayRegistry, IViewRegistry viewRegistry, 
            IKeyActionService keyActionService, ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry,
            IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, ILicenceService licenceService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            this.displayRegistry = displayRegistry;
            this.viewRegistry = viewRegistry;
            this.keyActionService = keyActionService;
            this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
        }

        #region AtlasPluginBase Overrides

        public override void Initialise()
        {
            base.Initialise();
            RegisterDisplay();
        }

        #endregion

        #region Registration

        private void RegisterDisplay()
        {
            // Name keys this registration and the menu, toolbar and parameter presenter
            // registrations below.
            displayRegistry.Register<ErrorDisplayView, ErrorDisplayViewModel>(Name);
            displayRegistry.RegisterMenu(Name, DisplayName, DisplayName, ErrorDisplayIconUri);
            // The toolbar entry is registered with isHidden set, while the menu entry above is
            // not.
            displayRegistry.RegisterToolbar(Name, DisplayName, DisplayName, ErrorDisplayIconUri, isHidden: true);
            // Key handling
            keyActionService.RegisterDisplayPropertiesKeyHandler<IErrorDisplayViewModel>();
            // Display properties
            viewRegistry.RegisterDisplayPropertiesViewModel<ErrorDisplayPropertiesViewModel>(Resources.DisplayPropertiesViewName);
            // Parameter 
            selectedParameterPresenterRegistry.Register(Name, typeof(IDefaultSelectedParameterPresenterView),
                                                        typeof(IDefaultSelectedParameterPresenterViewModel), true);
        }

        #endregion
    }
}
