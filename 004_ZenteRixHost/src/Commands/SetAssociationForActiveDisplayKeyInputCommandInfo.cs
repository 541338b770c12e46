using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Host.Input;

namespace ZenteRix.Host.Commands
{
    /// <summary>
    /// Key table entry of the command that associates the active display with the set of the digit pressed.
    /// </summary>
    internal sealed class SetAssociationForActiveDisplayKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SetAssociationForActiveDisplay;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.D1, ModifierKeys.Alt | ModifierKeys.Shift), (Key.D2, ModifierKeys.Alt | ModifierKeys.Shift), (Key.D3, ModifierKeys.Alt | ModifierKeys.Shift), (Key.D4, ModifierKeys.Alt | ModifierKeys.Shift), (Key.D5, ModifierKeys.Alt | ModifierKeys.Shift), (Key.D6, ModifierKeys.Alt | ModifierKeys.Shift), (Key.D7, ModifierKeys.Alt | ModifierKeys.Shift), (Key.D8, ModifierKeys.Alt | ModifierKeys.Shift), (Key.D9, ModifierKeys.Alt | ModifierKeys.Shift) };
    }
}
