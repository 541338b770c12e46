using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Host.Input;

namespace ZenteRix.Host.Commands
{
    /// <summary>
    /// Key table entry of the command that toggles no session (the digit 0 of the session toggle keys).
    /// </summary>
    internal sealed class ToggleSessionToNoneForActivePageGroupKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.ToggleSessionToNoneForActivePageGroup;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.D0, ModifierKeys.Control | ModifierKeys.Shift) };
    }
}
