/*
 * Exposes the recorder's server and car selections, and their option lists, to the view. Each
 * change is passed to the recorder, and property change is raised only when the value differs. The
 * recorder is reached through a lazily cached ITelraVex cast, and the server list is refreshed
 * once when the view model is built.
 */
using System.Collections.Generic;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.TelraVex.Interfaces;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.TelraVex.Recorder
{
    internal class TelraVexViewModel : RecorderViewModelBase
    {
        private ITelraVex telraVex;
        public TelraVexViewModel(
            ISignalBus signalBus,
            IRecorder recorder,
            ILogger logger,
            ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel,
            IDispatcherSchedulerProvider schedulerProvider) : base(
            signalBus,
            logger,
            recorder,
            sqlRaceConfigurationViewModel,
            schedulerProvider)
        {
            // Refreshes the server list at construction, so the bound list reflects the persisted
            // servers at that moment.
            TelraVex.RefreshAvailableServerList();
        }

        #region Private Methods

        /// <summary>
        /// Only raises the recorder state notification; the subscribe and unsubscribe hooks below
        /// are empty.
        /// </summary>
        protected override void RefreshRecorderDetails()
        {
            NotifyRecorderStateChanged();
        }

        protected override void SubscribeToRecorderEvents()
        {
        }

        protected override void UnsubscribeFromRecorderEvents()
        {
        }
        #endregion

        #region Public Methods
        public IList<string> AvailableServerList => TelraVex.AvailableServerList;
        public IList<int> AvailableCarNumberList => TelraVex.AvailableCarNumberList;

        public string Server
        {
            get
            {
                return TelraVex.Server;
            }

            set
            {
                // Setting the recorder's Server also recomputes its auto-record availability and
                // raises the recorder's own setting notifications.
                if (TelraVex.Server != value)
                {
                    TelraVex.Server = value;
                    OnPropertyChanged();
                }
            }
        }

        public int CarNumber
        {
            get
            {
                return TelraVex.CarNumber;
            }

            set
            {
                if (TelraVex.CarNumber != value)
                {
                    TelraVex.CarNumber = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The cast is cached after the first successful lookup, and it yields null when the
        /// recorder is not an ITelraVex.
        /// </summary>
        private ITelraVex TelraVex => 
            telraVex ?? (telraVex = Recorder as ITelraVex);
        #endregion
    }
}
