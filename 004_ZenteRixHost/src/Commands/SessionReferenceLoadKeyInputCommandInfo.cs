using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Host.Input;

namespace ZenteRix.Host.Commands
{
    /// <summary>
    /// Key table entry of the command that loads the session reference on the clipboard.
    /// </summary>
    internal sealed class SessionReferenceLoadKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SessionReferenceLoad;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.V, ModifierKeys.Control | ModifierKeys.Shift) };
    }
}
