using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.QuickAccess.Input;

namespace ZenteRix.Plugins.QuickAccess.Commands
{
    /// <summary>
    /// Key table entry of the command that closes the quick access search.
    /// </summary>
    internal sealed class CloseQuickAccessKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.CloseQuickAccess;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Escape, ModifierKeys.None) };
    }
}
