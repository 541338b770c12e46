/*
 * Signal that carries only a waveform Guid and reports SignalIds.UndoLastZoom as its identifier.
 */
using ZenteRix.Api.Core.Signals;
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Signals {
  internal sealed class UndoLastZoom : ISignal {
    public UndoLastZoom(Guid waveformIdentifier) {
      this.WaveformIdentifier = waveformIdentifier;
    }
    public Guid SignalId
      => SignalIds.UndoLastZoom;
    public Guid WaveformIdentifier {
      get;
    }
  }
}
