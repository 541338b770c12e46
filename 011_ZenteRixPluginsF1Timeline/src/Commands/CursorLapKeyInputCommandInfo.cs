using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.F1Timeline.KeyHandling;

namespace ZenteRix.Plugins.F1Timeline.Commands
{
    /// <summary>
    /// Key table entry of the command that moves the timeline to the lap at the cursor.
    /// </summary>
    internal sealed class CursorLapKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.CursorLap;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Space, ModifierKeys.Control | ModifierKeys.Shift) };
    }
}
