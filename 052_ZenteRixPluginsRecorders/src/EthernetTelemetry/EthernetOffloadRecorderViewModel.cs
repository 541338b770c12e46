/*
 * Keeps an Ethernet offload recorder's view model in step with the recorder's settings. The
 * constructor subscribes to the recorder's RecorderSettingChanged event. Any change, whatever its
 * key, raises property-change notifications for the Available and Enabled pair of every export and
 * data feature, so bound controls re-read them. UnsubscribeFromRecorderEvents detaches that
 * handler after the base class has done its own unsubscription.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.Common;
using ZenteRix.Plugins.Recorders.EthernetTelemetry.Models;
using ZenteRix.Plugins.Recorders.Interfaces;
using ZenteRix.Plugins.Recorders.SessionDetails;
using SELNEVO.ATLAS.Recording;
using System.Reactive.Concurrency;
using IViewModel = ZenteRix.Api.Presentation.ViewModels.IViewModel;
using ISqlRaceConfigurationViewModel = ZenteRix.Api.Presentation.ViewModels.ISqlRaceConfigurationViewModel;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry
{
    internal sealed class EthernetOffloadRecorderViewModel : EthernetRecorderViewModelBase
    {
        private IEthernetOffloadRecorder ethernetOffloadRecorder;

        public EthernetOffloadRecorderViewModel(
            ISignalBus signalBus,
            IRecorder recorder,
            IViewFactory viewFactory,
            IViewRegistry viewRegistry,
            ILogger logger,
            ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel,
            IDispatcherSchedulerProvider schedulerProvider
            )
            : base(signalBus, recorder, viewFactory, viewRegistry, logger, sqlRaceConfigurationViewModel, schedulerProvider)
        {
            // Uses the cast result directly. Recorder must therefore already be an
            // IEthernetOffloadRecorder at this point; otherwise the cast yields null and this line
            // throws.
            EthernetOffloadRecorder.RecorderSettingChanged += HandleRecorderSettingChanged;
        }

        /// <summary>
        /// Casts once and caches the result. If the cast yields null the field stays null, and the
        /// cast is retried on the next access.
        /// </summary>
        private IEthernetOffloadRecorder EthernetOffloadRecorder => ethernetOffloadRecorder ?? (ethernetOffloadRecorder = Recorder as IEthernetOffloadRecorder);

        protected override void UnsubscribeFromRecorderEvents()
        {
            base.UnsubscribeFromRecorderEvents();
            EthernetOffloadRecorder.RecorderSettingChanged -= HandleRecorderSettingChanged;
        }

        private void HandleRecorderSettingChanged(object sender, ValueChangedEventArgs<string> e)
        {
            // The event arguments are ignored, so a change to any single setting refreshes all ten
            // bound properties.
            OnPropertyChanged(nameof(ExportConfigAsTextAvailable));
            OnPropertyChanged(nameof(ExportConfigAsTextEnabled));
            OnPropertyChanged(nameof(EventsAvailable));
            OnPropertyChanged(nameof(EventsEnabled));
            OnPropertyChanged(nameof(ExportMFilesAvailable));
            OnPropertyChanged(nameof(ExportMFilesEnabled));
            OnPropertyChanged(nameof(DataVersionsAvailable));
            OnPropertyChanged(nameof(DataVersionsEnabled));
            OnPropertyChanged(nameof(RowDataAvailable));
            OnPropertyChanged(nameof(RowDataEnabled));
        }
    }
}
