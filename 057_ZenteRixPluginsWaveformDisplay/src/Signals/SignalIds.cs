/*
 * Fixed Guid identifiers for signal kinds; ToggleRainbowMode, ToggleTraceVisibility, UndoAllZooms
 * and UndoLastZoom return theirs from SignalId. Being static readonly, each Guid is parsed once,
 * when the class is first used.
 */
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Signals {
  internal static class SignalIds {
    public static readonly Guid SelectedEventsMasked = new("{23131FBF-4028-4471-868D-A5BFF0FA0B79}");
    public static readonly Guid SelectedEventsUnMasked = new("{211AF80C-40BD-4618-8319-A9306BE315A2}");
    public static readonly Guid ToggleRainbowMode = new("{CAEC157E-6E8F-426A-9BCE-3DEFDEC169EB}");
    public static readonly Guid ToggleTraceVisibility = new("{D74CB945-4FFF-4B87-8005-7D3E078F64AC}");
    public static readonly Guid UndoAllZooms = new("{9982AA30-D6B6-4D71-8139-9CA952A5453C}");
    public static readonly Guid UndoLastZoom = new("{5E38F52C-771B-4859-845A-79BF7E389C14}");
  }
}
