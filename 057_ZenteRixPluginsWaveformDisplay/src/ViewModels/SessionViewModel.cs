/*
 * Wraps a composite session controller for the display, exposing its colour and two per-session
 * toggles: rainbow mode and trace visibility mode. Setting a toggle through its property sends a
 * signal on the signal bus when the value changes. The public Set methods apply a value without
 * sending anything, and incoming ToggleTraceVisibility signals for this session's key take that
 * path. The colour handler and the bus subscription are released on disposal.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Plugins.WaveformDisplay.Signals;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    public class SessionViewModel : DisposableWrapperViewModel<ICompositeSessionController>
    {
        private bool rainbowModeEnabled;

        private bool traceVisibilityModeEnabled = true;

        private readonly ISignalBus signalBus;
        
        /// <summary>
        /// Holds the signal bus subscription so that disposal removes it.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public SessionViewModel(ISignalBus signalBus, ICompositeSessionController compositeSessionController, bool rainbowModeEnabled) : base(compositeSessionController)
        {
            this.signalBus = signalBus;
            Model.ColorPropertyChanged += HandleCompositeSessionColorChanged;
            this.rainbowModeEnabled = rainbowModeEnabled;
            disposables.AddSubscription(signalBus, (Action<ToggleTraceVisibility>)HandleToggleTraceVisibility);
        }

        public System.Windows.Media.Color Color => Model.Color.ToMediaColor();

        public bool RainbowModeEnabled
        {
            get => rainbowModeEnabled;
            set => SetRainbowModeEnabled(value, true);
        }

        public bool TraceVisibilityModeEnabled
        {
            get => traceVisibilityModeEnabled;
            set => SetTraceVisibilityMode(value, true, "TraceVisibilityModeEnabled");
        }

        /// <summary>
        /// Applies a value without sending ToggleRainbowMode, for changes that come from elsewhere.
        /// </summary>
        public void SetRainbowModeEnabled(bool rainbowMode)
        {
            SetRainbowModeEnabled(rainbowMode, false);
        }
        
        public void SetTraceVisibilityMode(bool traceVisibility)
        {
            SetTraceVisibilityMode(traceVisibility, false, "TraceVisibilityModeEnabled");
        }

        protected override void OnDisposeManagedResources()
        {
            Model.ColorPropertyChanged -= HandleCompositeSessionColorChanged;
            disposables.Dispose();
        }

        private void HandleCompositeSessionColorChanged(object sender, ColorChangedEventArgs colorChangedEventArgs)
        {
            OnPropertyChanged("Color");
        }

        /// <summary>
        /// Signals for other sessions are ignored. A match is applied without re-sending, so the
        /// received change is not broadcast again.
        /// </summary>
        private void HandleToggleTraceVisibility(ToggleTraceVisibility toggleTraceVisibility)
        {
            if (Model.Key == toggleTraceVisibility.CompositeSessionKey)
            {
                SetTraceVisibilityMode(toggleTraceVisibility.IsTraceVisibilityModeEnabled);
            }
        }

        private void SetRainbowModeEnabled(bool rainbowMode, bool sendSignal)
        {
            // The signal is sent only when the value actually changes and the caller asked for it.
            // The field is set and the notification is raised in every case.
            if (!Equals(RainbowModeEnabled, rainbowMode) && sendSignal)
            {
                signalBus.Send(new ToggleRainbowMode(Model.Key, rainbowMode));
            }

            rainbowModeEnabled = rainbowMode;
            OnPropertyChanged("RainbowModeEnabled");
        }
        private void SetTraceVisibilityMode(bool traceVisibility, bool sendSignal, [CallerMemberName] string propertyName = "")
        {
            // SetProperty stores and notifies only on change, and the signal follows only then and
            // only when requested. The extra OnPropertyChanged below notifies even when the value
            // is unchanged.
            if (SetProperty(ref traceVisibilityModeEnabled, traceVisibility, propertyName) && sendSignal)
            {
                signalBus.Send(new ToggleTraceVisibility(Model.Key, traceVisibility));
            }
            OnPropertyChanged(propertyName);
        }
    }
}
