using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.QuickAccess.Input;

namespace ZenteRix.Plugins.QuickAccess.Commands
{
    /// <summary>
    /// Key table entry of the command that selects the next search result.
    /// </summary>
    internal sealed class SelectNextItemKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SelectNextItem;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Down, ModifierKeys.None) };
    }
}
