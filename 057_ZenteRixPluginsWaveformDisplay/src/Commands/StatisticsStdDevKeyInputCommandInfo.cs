using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.WaveformDisplay.Input;

namespace ZenteRix.Plugins.WaveformDisplay.Commands
{
    /// <summary>
    /// Key table entry of the waveform command that shows or hides the standard deviation column.
    /// </summary>
    internal sealed class StatisticsStdDevKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.StatisticsStdDev;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.D5, ModifierKeys.Shift) };
    }
}
