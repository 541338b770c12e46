using ZenteRix.Api.Core.Signals;
using SELNEVO.Core;
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Signals {
  /// <summary>
  /// Fired by the top-level module when toggling the trace visibility for all of the displays and/or by the
  /// sole display when toggling the trace visibility in the context menu.
  /// </summary>
  internal sealed class ToggleTraceVisibility : ISignal {
    /// <summary>
    /// The key scopes the toggle to one composite session, so displays of other sessions can ignore
    /// it.
    /// </summary>
    public ToggleTraceVisibility(CompositeSessionKey compositeSessionKey, bool isTraceVisibilityModeEnabled) {
      this.CompositeSessionKey = compositeSessionKey;
      this.IsTraceVisibilityModeEnabled = isTraceVisibilityModeEnabled;
    }
    public CompositeSessionKey CompositeSessionKey {
      get;
    }
    public bool IsTraceVisibilityModeEnabled {
      get;
    }
    /// <summary>
    /// Subscribers match on this id, not on the type.
    /// </summary>
    public Guid SignalId
      => SignalIds.ToggleTraceVisibility;
  }
}
