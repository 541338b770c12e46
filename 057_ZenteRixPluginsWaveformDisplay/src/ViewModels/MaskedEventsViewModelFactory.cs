/*
 * Builds a new MaskedEventsViewModel on every Create call, handing it the four services received
 * by this factory's constructor. The view model registers its defaults and loads its layout in its
 * own constructor, so each Create repeats that work.
 */
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal class MaskedEventsViewModelFactory : IMaskedEventsViewModelFactory
    {
        #region Fields

        private readonly IConfigurationService configurationService;
        private readonly ISignalBus signalBus;
        private readonly IViewFactory viewFactory;
        private readonly IWindowLayoutSerializer windowLayoutSerializer;

        #endregion

        #region Constructor

        public MaskedEventsViewModelFactory(IViewFactory viewFactory, IConfigurationService configurationService,
            IWindowLayoutSerializer windowLayoutSerializer, ISignalBus signalBus)
        {
            this.viewFactory = viewFactory;
            this.configurationService = configurationService;
            this.windowLayoutSerializer = windowLayoutSerializer;
            this.signalBus = signalBus;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each call returns a new instance with its own empty selection set. Instances share only
        /// the services passed in.
        /// </summary>
        public IMaskedEventsViewModel Create()
        {
            return new MaskedEventsViewModel(viewFactory, configurationService, windowLayoutSerializer, signalBus);
        }

        #endregion
    }
}
