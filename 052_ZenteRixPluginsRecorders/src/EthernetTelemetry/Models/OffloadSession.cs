/*
 * A bindable record of one recorded session offered for offload, carrying its identity, timing,
 * progress and display flags. Changes to IsSelected are broadcast on the injected signal bus as an
 * OffloadSessionSelected that carries the session itself, so any listener can tell which session
 * changed. Setting IsOffloaded to false also selects the session, which in turn can emit that
 * signal.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry.Models
{
    internal class OffloadSession : BindableBase
    {
        private readonly ISignalBus signalBus;

        private bool isOffloaded;

        private bool isSelected;

        private bool noUploadInProgress;
        private int  offloadProgress;

        private bool showSession;

        public OffloadSession(ISignalBus signalBus) => this.signalBus = signalBus;

        public string  ConfigId      { get; set; }
        public string? EndDateTime   { get; set; }

        public bool IsOffloaded
        {
            get => isOffloaded;
            set
            {
                SetProperty(ref isOffloaded, value);

                // Every false assignment selects the session, even when IsOffloaded was already
                // false; a session that is already selected sends no signal, because IsSelected
                // only signals on a reported change.
                if (!value) IsSelected = true;
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // The signal is sent only when SetProperty returns true, so assigning the current
                // value again emits nothing.
                if (SetProperty(ref isSelected, value)) signalBus.Send(new OffloadSessionSelected(this));
            }
        }

        public string Laps { get; set; }

        public string  Length { get; set; }
        public bool    NoUploadInProgress
        {
            get => noUploadInProgress;
            set => SetProperty(ref noUploadInProgress, value);
        }

        public int OffloadProgress
        {
            get => offloadProgress;
            set => SetProperty(ref offloadProgress, value);
        }

        public ushort SessionId { get; set; }

        public bool ShowSession
        {
            get => showSession;
            set => SetProperty(ref showSession, value);
        }

        public string StartDateTime { get; set; }
        public string Type          { get; set; }
        public string Units         { get; set; }
    }

    internal sealed class OffloadSessionSelected : SignalBase<OffloadSession>
    {
        public OffloadSessionSelected(OffloadSession data) : base(data) { }
    }
}
