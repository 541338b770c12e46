/*
 * Presents a stream API recorder to the view. Most properties read and write straight through to
 * the recorder, and the view model keeps no copy of their values. Each setter returns early when
 * the value is unchanged, otherwise writes to the recorder and raises a change notification. The
 * configuration and data source setters also refresh whether manual start and stop are enabled. A
 * nested session details view model is seeded from the recorder's details in the constructor, and
 * its change, delete and source events are written back into the recorder until
 * UnsubscribeFromRecorderEvents detaches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using ZenteRix.Plugins.StreamApiRecorder.Configuration;
using RecorderMode = ZenteRix.Plugins.StreamApiRecorder.Configuration.RecorderMode;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;

namespace ZenteRix.Plugins.StreamApiRecorder.Recorder
{
    internal class StreamApiRecorderViewModel : RecorderViewModelBase
    {
        private IStreamApiRecorder streamApiRecorder;

        /// <summary>
        /// Casts the base class's Recorder once and caches the result; if the cast gives null, it
        /// is tried again on the next access.
        /// </summary>
        private IStreamApiRecorder StreamApiRecorder => streamApiRecorder ?? (streamApiRecorder = Recorder as IStreamApiRecorder);

        public bool IsIdle => StreamApiRecorder.IsIdle;

        public ISessionDetailsViewModel SessionDetailsViewModel { get; }

        /// <summary>
        /// Names are projected on every read, so the list reflects the recorder's current
        /// configurations.
        /// </summary>
        public IEnumerable<string> StreamApiConfigurationList
            => StreamApiRecorder.StreamApiConfigurations.Select(x => x.Name);

        public string StreamingApiConfiguration
        {
            get
            {
                return StreamApiRecorder.StreamApiConfiguration;
            }
            set
            {
                if (StreamApiRecorder.StreamApiConfiguration == value)
                {
                    return;
                }

                StreamApiRecorder.StreamApiConfiguration = value;
                // Manual start and stop enablement is recomputed before the property change is
                // raised.
                UpdateManualStartAndStopEnabled();
                OnPropertyChanged(nameof(StreamingApiConfiguration));
            }
        }

        public SessionIdentifierSource SessionIdentifierSource
        {
            get => StreamApiRecorder.SessionIdentifierSource;
            set
            {
                // Compares through the getter, which reads the recorder, so the check is made
                // against the value actually stored.
                if (SessionIdentifierSource == value)
                {
                    return;
                }

                StreamApiRecorder.SessionIdentifierSource = value;
                OnPropertyChanged(nameof(SessionIdentifierSource));
            }
        }

        public IEnumerable<SessionIdentifierSource> SessionIdentifierSources { get; }

        public string StreamApiDataSource
        {
            get
            {
                return StreamApiRecorder.StreamApiDataSource;
            }

            set
            {
                if (value == StreamApiRecorder.StreamApiDataSource)
                {
                    return;
                }

                StreamApiRecorder.StreamApiDataSource = value;
                UpdateManualStartAndStopEnabled();
                OnPropertyChanged(nameof(StreamApiDataSource));
            }
        }

        public string SessionIdentifierRegex
        {
            get => StreamApiRecorder.SessionIdentifierRegex;
            set
            {
                if (StreamApiRecorder.SessionIdentifierRegex == value)
                {
                    return;
                }

                StreamApiRecorder.SessionIdentifierRegex = value;
                OnPropertyChanged(nameof(SessionIdentifierRegex));
            }
        }

        public RecorderMode RecorderMode
        {
            get => StreamApiRecorder.RecorderMode;
            set
            {
                if (StreamApiRecorder.RecorderMode == value)
                {
                    return;
                }

                StreamApiRecorder.RecorderMode = value;
                OnPropertyChanged(nameof(RecorderMode));
            }
        }

        public IEnumerable<RecorderMode> RecorderModes { get; }

        public StreamApiRecorderViewModel(
            ISignalBus signalBus,
            ILogger logger,
            IRecorder recorder,
            ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel,
            IDispatcherSchedulerProvider schedulerProvider
        ) : base(signalBus, logger, recorder, sqlRaceConfigurationViewModel, schedulerProvider)
        {
            SessionIdentifierSources = Enum.GetValues<SessionIdentifierSource>();
            RecorderModes = Enum.GetValues<RecorderMode>();
            // Only the automatic-on-all and manual-on-all detail sources are offered, filtered
            // from the full enum.
            SessionDetailsViewModel = new SessionDetailsViewModel(
                StreamApiRecorder.SessionDetailsSource,
                Enum.GetValues<SessionDetailsSource>().Where(x => x == SessionDetailsSource.AutomaticallyOnAll || x == SessionDetailsSource.ManualOnAll)
            );
            // Existing details are loaded before the three handlers are attached.
            SessionDetailsViewModel.UpdateSessionDetails(StreamApiRecorder.SessionDetails);
            SessionDetailsViewModel.SessionDetailItemChanged += HandleChangeInSessionDetails;
            SessionDetailsViewModel.SessionDetailDeleted += HandleSessionDetailDelete;
            SessionDetailsViewModel.SessionDetailsSourceChanged += HandleSessionDetailSourceChange;
        }

        /// <summary>
        /// A refresh only raises the recorder state notification.
        /// </summary>
        protected override void RefreshRecorderDetails()
        {
            NotifyRecorderStateChanged();
        }

        /// <summary>
        /// Left empty because the session details handlers are attached in the constructor instead.
        /// </summary>
        protected override void SubscribeToRecorderEvents()
        {
        }

        protected override void UnsubscribeFromRecorderEvents()
        {
            SessionDetailsViewModel.SessionDetailItemChanged -= HandleChangeInSessionDetails;
            SessionDetailsViewModel.SessionDetailDeleted -= HandleSessionDetailDelete;
            SessionDetailsViewModel.SessionDetailsSourceChanged -= HandleSessionDetailSourceChange;
        }

        /// <summary>
        /// The event argument is ignored and every modified detail is merged by name. For example,
        /// if the recorder holds Driver=A and the modified list holds Driver=B and Track=X, Driver
        /// is replaced with B and Track is appended.
        /// </summary>
        private void HandleChangeInSessionDetails(object sender, SessionDetail e)
        {
            foreach (var modifiedSessionDetail in SessionDetailsViewModel.GetModifiedSessionDetails())
            {
                // Name matching is exact, and the first recorder entry with that name is the one
                // replaced.
                if (StreamApiRecorder.SessionDetails.Any(x => modifiedSessionDetail.SessionDetailName == x.SessionDetailName))
                {
                    StreamApiRecorder.SessionDetails.ReplaceOrAddItem(
                        StreamApiRecorder.SessionDetails.First(x => x.SessionDetailName == modifiedSessionDetail.SessionDetailName),
                        modifiedSessionDetail
                    );
                }
                else
                {
                    StreamApiRecorder.SessionDetails.Add(modifiedSessionDetail);
                }
            }
        }

        private void HandleSessionDetailDelete(object sender, SessionDetail e)
        {
            // Only the first entry with the deleted name is removed; an unknown name gives index
            // -1 and changes nothing.
            var index = StreamApiRecorder.SessionDetails.FindIndex(x => x.SessionDetailName == e.SessionDetailName);
            if (index >= 0)
                StreamApiRecorder.SessionDetails.RemoveAt(index);
        }

        private void HandleSessionDetailSourceChange(object sender, SessionDetailsSource e)
        {
            // The chosen source is stored on the recorder directly, with no change notification
            // from this view model.
            StreamApiRecorder.SessionDetailsSource = e;
        }

        /// <summary>
        /// Refreshes manual start and manual stop enablement together through the base class
        /// methods.
        /// </summary>
        private void UpdateManualStartAndStopEnabled()
        {
            UpdateManualStartRecordEnabled();
            UpdateManualStopRecordEnabled();
        }
    }
}
