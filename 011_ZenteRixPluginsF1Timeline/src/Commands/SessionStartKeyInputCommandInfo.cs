using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.F1Timeline.KeyHandling;

namespace ZenteRix.Plugins.F1Timeline.Commands
{
    /// <summary>
    /// Key table entry of the command that moves the timeline to the start of the session.
    /// </summary>
    internal sealed class SessionStartKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SessionStart;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Home, ModifierKeys.None) };
    }
}
