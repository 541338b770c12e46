/*
 * Signal that carries only a waveform Guid and reports SignalIds.UndoAllZooms as its identifier.
 */
using ZenteRix.Api.Core.Signals;
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Signals {
  internal sealed class UndoAllZooms : ISignal {
    public UndoAllZooms(Guid waveformIdentifier) {
      this.WaveformIdentifier = waveformIdentifier;
    }
    public Guid SignalId
      => SignalIds.UndoAllZooms;
    public Guid WaveformIdentifier {
      get;
    }
  }
}
