using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.WaveformDisplay.Input;

namespace ZenteRix.Plugins.WaveformDisplay.Commands
{
    /// <summary>
    /// Key table entry of the waveform command that hides or shows the traces of the compared session with the key's number.
    /// </summary>
    internal sealed class ToggleSessionVisibilityKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.ToggleSessionVisibility;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.D1, ModifierKeys.Control), (Key.D2, ModifierKeys.Control), (Key.D3, ModifierKeys.Control), (Key.D4, ModifierKeys.Control), (Key.D5, ModifierKeys.Control), (Key.D6, ModifierKeys.Control), (Key.D7, ModifierKeys.Control), (Key.D8, ModifierKeys.Control), (Key.D9, ModifierKeys.Control) };
    }
}
