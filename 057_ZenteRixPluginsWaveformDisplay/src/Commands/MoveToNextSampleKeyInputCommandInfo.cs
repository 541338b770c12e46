using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.WaveformDisplay.Input;

namespace ZenteRix.Plugins.WaveformDisplay.Commands
{
    /// <summary>
    /// Key table entry of the waveform command that moves the cursor to the next sample.
    /// </summary>
    internal sealed class MoveToNextSampleKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.MoveToNextSample;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Right, ModifierKeys.Control) };
    }
}
