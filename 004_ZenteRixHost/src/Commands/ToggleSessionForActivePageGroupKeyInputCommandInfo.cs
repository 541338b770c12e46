using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Host.Input;

namespace ZenteRix.Host.Commands
{
    /// <summary>
    /// Key table entry of the command that turns the active display's session of the digit pressed on or off.
    /// </summary>
    internal sealed class ToggleSessionForActivePageGroupKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.ToggleSessionForActivePageGroup;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.D1, ModifierKeys.Control | ModifierKeys.Shift), (Key.D2, ModifierKeys.Control | ModifierKeys.Shift), (Key.D3, ModifierKeys.Control | ModifierKeys.Shift), (Key.D4, ModifierKeys.Control | ModifierKeys.Shift), (Key.D5, ModifierKeys.Control | ModifierKeys.Shift), (Key.D6, ModifierKeys.Control | ModifierKeys.Shift), (Key.D7, ModifierKeys.Control | ModifierKeys.Shift), (Key.D8, ModifierKeys.Control | ModifierKeys.Shift), (Key.D9, ModifierKeys.Control | ModifierKeys.Shift) };
    }
}
