using ZenteRix.Api.Core.Signals;
using SELNEVO.Core;
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Signals {
  /// <summary>
  /// Fired by the top-level module when setting rainbow mode for all of the displays and/or by the
  /// sole display when setting rainbow mode in the context menu for the graph.
  /// </summary>
  internal sealed class ToggleRainbowMode : ISignal {
    /// <summary>
    /// The key scopes the toggle to one composite session, so displays of other sessions can ignore
    /// it.
    /// </summary>
    public ToggleRainbowMode(CompositeSessionKey compositeSessionKey, bool isRainbowModeEnabled) {
      this.CompositeSessionKey = compositeSessionKey;
      this.IsRainbowModeEnabled = isRainbowModeEnabled;
    }
    public CompositeSessionKey CompositeSessionKey {
      get;
    }
    public bool IsRainbowModeEnabled {
      get;
    }
    /// <summary>
    /// Subscribers match on this id, not on the type.
    /// </summary>
    public Guid SignalId
      => SignalIds.ToggleRainbowMode;
  }
}
