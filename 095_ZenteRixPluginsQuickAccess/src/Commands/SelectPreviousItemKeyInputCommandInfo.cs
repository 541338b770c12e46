using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.QuickAccess.Input;

namespace ZenteRix.Plugins.QuickAccess.Commands
{
    /// <summary>
    /// Key table entry of the command that selects the previous search result.
    /// </summary>
    internal sealed class SelectPreviousItemKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SelectPreviousItem;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Up, ModifierKeys.None) };
    }
}
