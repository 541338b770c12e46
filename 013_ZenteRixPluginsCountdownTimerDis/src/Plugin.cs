/*
 * Plugs the countdown timer display into the host. Initialise sets Name and DisplayName, then
 * registers several items: the view/view-model pair, a menu entry, a toolbar entry and the
 * properties view model. All of these except the properties view model share one name string as
 * their key. Identifier is fixed and usable before Initialise, while Name and DisplayName stay
 * null until Initialise has run.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.CountdownTimerDisplay.View;
using ZenteRix.Plugins.CountdownTimerDisplay.ViewModel;

namespace ZenteRix.Plugins.CountdownTimerDisplay
{
    internal sealed class Plugin : AtlasPluginBase, IAtlasDisplayPlugin
    {
        #region Private Constants

        /// <summary>
        /// Returned by Identifier, so every instance on every run reports the same identifier.
        /// </summary>
        private static readonly Guid UniqueId = new Guid("5720DFE6-8526-401B-B573-FCB503215E14");

        private const string CountdownTimerDisplayDescription = "Countdown Timer Display";
        private const string CountdownTimerDisplayName = "CountdownTimerDisplay";
        /// <summary>
        /// WPF pack URI of an image resource compiled into this plugin's assembly, shared by the
        /// menu and toolbar entries.
        /// </summary>
        private const string CountdownTimerDisplayIconUri = @"pack://application:,,,/ZenteRix.Plugins.CountdownTimerDisplay;component/Resources/Images/MetroDark/CountdownTimerDisplay_16x16.png";

        #endregion

        #region Private Fields
        private readonly IDisplayRegistry displayRegistry;
        private readonly IViewRegistry viewRegistry;
        #endregion

        #region Constructors
        public Plugin(IDisplayRegistry displayRegistry, IViewRegistry viewRegistry, IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider) : base(pluginVersion, assemblyInfoProvider)
        {
            this.displayRegistry = displayRegistry;
            this.viewRegistry = viewRegistry;
        }
        #endregion

        #region Public Members

        #region Properties


        /// <summary>
        /// Assigned only in Initialise, to the same string as Name.
        /// </summary>
        public override string DisplayName { get; protected set; }

        public override Guid Identifier
        {
            get
            {
                return UniqueId;
            }
        }

        public override string Name { get; protected set; }

        #endregion

        #region Methods

        /// <summary>
        /// The names are set before RegisterDisplay runs; calling Initialise again would repeat
        /// every registration.
        /// </summary>
        public override void Initialise()
        {

            Name = CountdownTimerDisplayName;
            DisplayName = CountdownTimerDisplayName;

            RegisterDisplay();
        }

        private void RegisterDisplay()
        {
            displayRegistry.Register<CountdownTimerDisplayView, CountdownTimerDisplayViewModel>(CountdownTimerDisplayName);
            // The description constant fills both text arguments of the menu and toolbar entries.
            displayRegistry.RegisterMenu(CountdownTimerDisplayName, CountdownTimerDisplayDescription, CountdownTimerDisplayDescription, CountdownTimerDisplayIconUri);
            displayRegistry.RegisterToolbar(CountdownTimerDisplayName, CountdownTimerDisplayDescription, CountdownTimerDisplayDescription, CountdownTimerDisplayIconUri, true);
            // Registered under a localized resource name, not under the display name used above.
            viewRegistry.RegisterDisplayPropertiesViewModel<CountdownTimerDisplayPropertiesViewModel>(Properties.Resources.DisplayPropertiesViewName);
        }

        #endregion

        #endregion
    }
}
