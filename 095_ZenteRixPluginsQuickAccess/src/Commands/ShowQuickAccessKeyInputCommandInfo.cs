using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.QuickAccess.Input;

namespace ZenteRix.Plugins.QuickAccess.Commands
{
    /// <summary>
    /// Key table entry of the command that opens the quick access box.
    /// </summary>
    internal sealed class ShowQuickAccessKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.ShowQuickAccess;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Q, ModifierKeys.Control) };
    }
}
