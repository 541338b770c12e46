using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.WaveformDisplay.Input;

namespace ZenteRix.Plugins.WaveformDisplay.Commands
{
    /// <summary>
    /// Key table entry of the waveform command that cancels the zoom box being drawn.
    /// </summary>
    internal sealed class CancelZoomBoxKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.CancelZoomBox;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Escape, ModifierKeys.None) };
    }
}
