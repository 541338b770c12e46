/*
 * Exposes the recorder's address list, bind address and port for data binding. Each access goes
 * through the base Recorder, cast to ITCPListenerRecorder. Setters write through only when the
 * value differs and then raise PropertyChanged; the recorder raises its own setting notification
 * as well. No recorder events are subscribed, and a refresh only re-raises the state notification.
 */
using System.Collections.Generic;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.TCPListenerRecorder.Interfaces;

namespace ZenteRix.Plugins.TCPListenerRecorder.Recorder
{
    internal class TCPListenerRecorderViewModel : RecorderViewModelBase
    {
        private ITCPListenerRecorder tcpListenerRecorder;
        public TCPListenerRecorderViewModel(
            ISignalBus signalBus,
            Api.Recorders.IRecorder recorder,
            ILogger logger,
            ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel,
            IDispatcherSchedulerProvider schedulerProvider)
            : base(signalBus, logger, recorder, sqlRaceConfigurationViewModel, schedulerProvider)
        {
        }
        /// <summary>
        /// The cast result is cached once it succeeds. A null result is cast again on the next
        /// access.
        /// </summary>
        private ITCPListenerRecorder TCPListenerRecorder => tcpListenerRecorder ?? (tcpListenerRecorder = Recorder as ITCPListenerRecorder);

        public IReadOnlyList<string> AvailableIPAddressList => TCPListenerRecorder.AvailableIPAddressList;

        public string IPAddress
        {
            get => TCPListenerRecorder.IPAddress;
            set
            {
                // The equality check avoids raising PropertyChanged when bound controls write back
                // an unchanged value.
                if (TCPListenerRecorder.IPAddress != value)
                {
                    TCPListenerRecorder.IPAddress = value;
                    OnPropertyChanged(nameof(IPAddress));
                }
            }
        }

        public int Port
        {
            get => TCPListenerRecorder.Port;
            set
            {
                if (TCPListenerRecorder.Port != value)
                {
                    TCPListenerRecorder.Port = value;
                    OnPropertyChanged(nameof(Port));
                }
            }
        }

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
    }
}
