/*
 * Licensed plugin entry point for the function editor. The base class receives the licence option.
 * Initialise registers the editor's views with their view-model interfaces, two toolbar commands,
 * and a Tools > Functions menu holding a rebuild-all command. Show opens the editor window,
 * looking it up by the same identity that Initialise registers it under. If the factory cannot
 * build the window, Show logs an error and does nothing else.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.FunctionEditor.Commands;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Properties;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor
{
    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasFunctionEditorPlugin
    {
        /// <summary>
        /// Licence option passed to the base class along with the version, assembly-info and
        /// licence services.
        /// </summary>
        private const string PluginLicenceOption = "ATLAS Functions";

        /// <summary>
        /// WPF pack URIs to icon images embedded in this assembly, used for the two toolbar
        /// buttons.
        /// </summary>
        private const string FunctionEditorIconPath = "pack://application:,,,/ZenteRix.Plugins.FunctionEditor;component/Resources/Images/MetroDark/FunctionEditor16x16.png";
        private const string ConstantsDialogIconPath = "pack://application:,,,/ZenteRix.Plugins.FunctionEditor;component/Resources/Images/MetroDark/Constants16x16.png";

        /// <summary>
        /// Fixed toolbar identifier for the constants editor command; the function editor button
        /// uses the plugin's own Identifier instead.
        /// </summary>
        private static readonly Guid ConstantsEditorToolbarId = new Guid(@"5775E8B2-117D-41F2-AAB6-81E005B96CCF");

        private readonly ILogger logger;
        private readonly IToolbarRegistry toolbarRegistry;
        private readonly IViewFactory viewFactory;
        private readonly IViewRegistry viewRegistry;
        private readonly IMenuRegistry menuRegistry;

        public Plugin(ILogger logger,
                      IViewRegistry viewRegistry,
                      IViewFactory viewFactory,
                      IToolbarRegistry toolbarRegistry,
                      IPluginVersion pluginVersion,
                      IAssemblyInfoProvider assemblyInfoProvider, 
                      IMenuRegistry menuRegistry,
                      ILicenceService licenceService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            this.logger = logger;
            this.viewRegistry = viewRegistry;
            this.viewFactory = viewFactory;
            this.toolbarRegistry = toolbarRegistry;
            this.menuRegistry = menuRegistry;
        }

        /// <summary>
        /// Opens the function editor, giving it a host window before showing it and bringing it to
        /// the front.
        /// </summary>
        public void Show()
        {
            var window = viewFactory.CreateView<IFunctionEditorWindow>(Resources.FunctionEditorWindowIdentity);
            // A null view is logged and the call ends, so nothing is shown.
            if (window == null)
            {
                logger.Error("Failed to create view for the Function Editor.");
                return;
            }

            viewRegistry.SetHostWindowOn(window);

            window.Show();
            window.Activate();
        }

        /// <summary>
        /// Runs base initialisation first. Then pairs each window identity from the resources with
        /// its view and view-model interface, so the view registry can later create them.
        /// </summary>
        public override void Initialise()
        {
            base.Initialise();

            logger.Debug("Initialising Function Editor");

            viewRegistry.RegisterView(Resources.FunctionEditorWindowIdentity, viewInterface: typeof(IFunctionEditorWindow), viewModelInterface: typeof(IFunctionEditorViewModel));
            viewRegistry.RegisterView(Resources.ConstantEditorWindowIdentity, viewInterface: typeof(IConstantEditorWindow), viewModelInterface: typeof(IConstantEditorViewModel));
            viewRegistry.RegisterView(Resources.FunctionBrowserWindowIdentity, viewInterface: typeof(IFunctionBrowserView), viewModelInterface: typeof(IFunctionBrowserViewModel));
            viewRegistry.RegisterView(Resources.FunctionDefinitionPropertiesWindowIdentity, viewInterface: typeof(IFunctionDefinitionPropertiesView), viewModelInterface: typeof(IFunctionDefinitionPropertiesViewModel));
            viewRegistry.RegisterView(Resources.FunctionParametersWindowIdentity, viewInterface: typeof(IFunctionParametersView), viewModelInterface: typeof(IFunctionParametersViewModel));
            viewRegistry.RegisterView(Resources.FunctionBuildOutputWindowIdentity, viewInterface: typeof(IFunctionBuildOutputView), viewModelInterface: typeof(IFunctionBuildOutputViewModel));
            viewRegistry.RegisterView(Resources.FunctionParameterBrowserWindowIdentity, viewInterface: typeof(IGroupedBrowserToolView), viewModelInterface: typeof(IParameterBrowserToolViewModel));

            // Both toolbar commands go in the DataSource category with empty relative text and a
            // localised tooltip.
            toolbarRegistry.Register<ShowFunctionEditorWindowCommand>(Identifier, smallIcon: new Uri(FunctionEditorIconPath), toolbarCategory: "DataSource", relativeCommandText: string.Empty, tooltip: Resources.ToolTipFunctionEditor);
            toolbarRegistry.Register<ShowConstantsEditorCommand>(ConstantsEditorToolbarId, smallIcon: new Uri(ConstantsDialogIconPath), toolbarCategory: "DataSource", relativeCommandText: string.Empty, tooltip: Resources.ToolTipViewConstants);

            // Registers the Tools > Functions menu path under the plugin's Identifier before the
            // rebuild-all command placed beneath it, which is bound to Ctrl + Shift + R.
            menuRegistry.Register(Identifier, null, 0, Resources.ToolsMenu, Resources.FunctionsMenu);
            menuRegistry.Register<BuildAllFunctionsCommand>(Identifier, "Ctrl + Shift + R", true, false, int.MaxValue, Resources.ToolsMenu, Resources.FunctionsMenu, Resources.RebuildAllFunctionsMenu);
        }
    }
}
