using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.WaveformDisplay.Input;

namespace ZenteRix.Plugins.WaveformDisplay.Commands
{
    /// <summary>
    /// Key table entry of the waveform command that moves the display to the next x-axis mapping and every display of the workbook to the same.
    /// </summary>
    internal sealed class SetXAxisMappingInstanceAllDisplaysKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SetXAxisMappingInstanceAllDisplays;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.X, ModifierKeys.Control | ModifierKeys.Shift) };
    }
}
