using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.F1Timeline.KeyHandling;

namespace ZenteRix.Plugins.F1Timeline.Commands
{
    /// <summary>
    /// Key table entry of the command that moves the timeline to the fastest lap.
    /// </summary>
    internal sealed class FastestLapKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.FastestLap;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.F, ModifierKeys.Control) };
    }
}
