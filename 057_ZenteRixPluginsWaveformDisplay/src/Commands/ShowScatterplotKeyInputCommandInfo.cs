using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.WaveformDisplay.Input;

namespace ZenteRix.Plugins.WaveformDisplay.Commands
{
    /// <summary>
    /// Key table entry of the waveform command that opens a scatterplot of the selected parameters.
    /// </summary>
    internal sealed class ShowScatterplotKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.ShowScatterplot;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.S, ModifierKeys.Control | ModifierKeys.Shift) };
    }
}
