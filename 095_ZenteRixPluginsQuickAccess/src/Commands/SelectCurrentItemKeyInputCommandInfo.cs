using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.QuickAccess.Input;

namespace ZenteRix.Plugins.QuickAccess.Commands
{
    /// <summary>
    /// Key table entry of the command that picks the highlighted search result.
    /// </summary>
    internal sealed class SelectCurrentItemKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SelectCurrentItem;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Enter, ModifierKeys.None) };
    }
}
