using System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Platform.Presentation.Wpf.Views
{
    /// <summary>
    /// <see cref="IWindowLoader"/>: creates the registered window through the view factory and shows it; the filter
    /// windows are shown by their plug-ins, the parameter properties by the parameter properties controller.
    /// </summary>
    public sealed class WindowLoader : IWindowLoader
    {
        private readonly IViewFactory viewFactory;
        /// <summary>
        /// Lazy, so these are resolved only when a method first needs them, not when the loader is
        /// built.
        /// </summary>
        private readonly Lazy<IAtlasPluginManager> pluginManager;
        private readonly Lazy<IParameterPropertiesController> parameterPropertiesController;
        private readonly Lazy<IActiveDisplayManager> activeDisplayManager;

        public WindowLoader(IViewFactory viewFactory, Lazy<IAtlasPluginManager> pluginManager,
            Lazy<IParameterPropertiesController> parameterPropertiesController, Lazy<IActiveDisplayManager> activeDisplayManager)
        {
            this.viewFactory = viewFactory;
            this.pluginManager = pluginManager;
            this.parameterPropertiesController = parameterPropertiesController;
            this.activeDisplayManager = activeDisplayManager;
        }

        public void ShowParameterProperties()
        {
            // With no active display, a null view name is passed on to the controller.
            var display = activeDisplayManager.Value.GetActiveDisplay();
            parameterPropertiesController.Value.ShowParameterProperties(PropertyLevel.Selected, display?.ParameterPropertiesViewName);
        }

        /// <summary>
        /// Every enabled event filter plug-in shows its own window. If none is enabled, nothing is
        /// shown.
        /// </summary>
        public void ShowEventFilterWindow()
        {
            foreach (var plugin in pluginManager.Value.GetEnabledPluginsOfType<IAtlasEventFilterPlugin>())
            {
                plugin.Show();
            }
        }

        public void ShowErrorFilterWindow()
        {
            foreach (var plugin in pluginManager.Value.GetEnabledPluginsOfType<IAtlasErrorFilterPlugin>())
            {
                plugin.Show();
            }
        }

        public IWindow Load(string windowName)
        {
            // A null from the factory is returned without Show being called.
            var window = viewFactory.CreateView<IWindow>(windowName);
            window?.Show();
            return window;
        }
    }
}
