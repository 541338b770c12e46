using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.F1Timeline.KeyHandling;

namespace ZenteRix.Plugins.F1Timeline.Commands
{
    /// <summary>
    /// Key table entry of the command that selects the timed laps on the timeline.
    /// </summary>
    internal sealed class TimedLapsKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.TimedLaps;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.T, ModifierKeys.Control | ModifierKeys.Shift) };
    }
}
