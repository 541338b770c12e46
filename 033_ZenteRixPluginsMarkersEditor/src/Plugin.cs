/*
 * Adds the markers editor to the host application. Initialise runs three steps in order: it
 * registers the editor window and the single-marker view under resource identities, adds a Tools
 * menu entry, and subscribes to the open-editor signal. The menu command does not open the window
 * itself. It sends an OpenMarkersEditor signal on the shared signal bus, and the subscription
 * handles that signal by opening the window or bringing it forward.
 */
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.MarkersEditor.ViewModels;
using ZenteRix.Plugins.MarkersEditor.Views;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.MarkersEditor
{
    [ExcludeFromCodeCoverage]
    internal sealed class Plugin : AtlasAssemblyPluginBase
    {
        const string PluginInitialiseDebug = "Initialising Markers Editor Plugin";

        readonly IViewService viewService;
        readonly IMenuRegistry menuRegistry;
        readonly ISignalBus signalBus;
        readonly ILogger logger;

        public Plugin(ILogger logger, IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, IViewService viewService, IMenuRegistry menuRegistry, ISignalBus signalBus)
            : base(pluginVersion, assemblyInfoProvider)
        {
            this.logger = logger;
            this.viewService = viewService;
            this.menuRegistry = menuRegistry;
            this.signalBus = signalBus;
        }

        #region MinervaAtlasPlugin Implementation

        public override void Initialise()
        {
            logger.Debug(PluginInitialiseDebug);
            // Views are registered first so that the window identity is already known by the time
            // any open signal can arrive.
            RegisterViews();
            RegisterMenuItems();
            SubscribeToSignals();
        }

        #endregion MinervaAtlasPlugin Implementation

        private void SubscribeToSignals()
        {
            // Every sender of OpenMarkersEditor, including the menu command, ends up here. Because
            // the call opens or activates, repeated requests reuse the editor window rather than
            // stacking new ones.
            signalBus.Subscribe<Api.Signals.OpenMarkersEditor>(x =>
            {
                viewService.OpenOrActivateWindow(Properties.Resources.MarkersEditorWindowIdentity);
            });
        }

        private void RegisterMenuItems()
        {
            // The menu entry is registered under the plugin's Identifier, with a Tools parent and
            // a Markers Editor caption taken from resources. Clicking it only publishes the
            // signal, so the subscription decides how the window is shown.
            menuRegistry.Register(Identifier, new DelegateCommand(() =>
            {
                signalBus.Send(new Api.Signals.OpenMarkersEditor());
            }), 311, Properties.Resources.MenuItemTools, Properties.Resources.MenuItemMarkersEditor);
        }

        private void RegisterViews()
        {
            viewService.Register<MarkersEditorWindow, MarkersEditorViewModel>(Properties.Resources.MarkersEditorWindowIdentity);
            viewService.Register<UserMarkerEditorView, MarkerEditorViewModel>(Properties.Resources.MarkerEditViewText);
        }
    }
}
