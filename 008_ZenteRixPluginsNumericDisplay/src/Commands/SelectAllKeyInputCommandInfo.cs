using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.NumericDisplay.Input;

namespace ZenteRix.Plugins.NumericDisplay.Commands
{
    /// <summary>
    /// Key table entry of the command that selects all rows of the numeric display.
    /// </summary>
    internal sealed class SelectAllKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SelectAll;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.A, ModifierKeys.Control) };
    }
}
