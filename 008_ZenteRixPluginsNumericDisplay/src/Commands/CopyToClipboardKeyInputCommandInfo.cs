using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.NumericDisplay.Input;

namespace ZenteRix.Plugins.NumericDisplay.Commands
{
    /// <summary>
    /// Key table entry of the command that copies the numeric display's values to the clipboard.
    /// </summary>
    internal sealed class CopyToClipboardKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.CopyToClipboard;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.C, ModifierKeys.Control) };
    }
}
