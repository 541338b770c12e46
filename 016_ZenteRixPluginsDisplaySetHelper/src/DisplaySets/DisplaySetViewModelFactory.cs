/*
 * Creates display-set view models. The active display manager, parameter-set provider cache,
 * properties controller, logger and dispatcher scheduler provider are taken once and shared by
 * every view model. Each Create call supplies the display set and the provider it belongs to.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.DisplaySets
{
    using System.Diagnostics.CodeAnalysis;
    using JetBrains.Annotations;
    using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Data.Parameters;
    using ZenteRix.Api.Presentation;
    using ZenteRix.Api.Presentation.Displays;
    using ZenteRix.Api.Presentation.ParameterProperties;
    using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

    [ExcludeFromCodeCoverage]
    public sealed class DisplaySetViewModelFactory : IDisplaySetViewModelFactory
    {
        #region Member Variables
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly ILogger logger;
        private readonly IParameterPropertiesController parameterPropertiesController;
        private readonly IParameterSetProviderCacheService parameterSetProviderCacheService;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        #endregion

        #region Constructor
        /// <summary>
        /// The dependencies are stored as given, with no checks.
        /// </summary>
        public DisplaySetViewModelFactory(IActiveDisplayManager activeDisplayManager, IParameterSetProviderCacheService parameterSetProviderCacheService, IParameterPropertiesController parameterPropertiesController, ILogger logger, IDispatcherSchedulerProvider schedulerProvider)
        {
            this.logger = logger;
            this.activeDisplayManager = activeDisplayManager;
            this.parameterSetProviderCacheService = parameterSetProviderCacheService;
            this.parameterPropertiesController = parameterPropertiesController;
            this.schedulerProvider = schedulerProvider;
        }
        #endregion
        #region Public Methods
        public IDisplaySetViewModel Create([NotNull] IDisplaySet displaySet, [NotNull] IDisplaySetProvider displaySetProvider)
        {
            // Returns a new view model per call; it hooks the display set's events at construction
            // and needs disposing to unhook them.
            return new DisplaySetViewModel(displaySet, displaySetProvider, activeDisplayManager, parameterSetProviderCacheService, parameterPropertiesController, logger, schedulerProvider);
        } 
        #endregion
    }
}
