using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Host.Input;

namespace ZenteRix.Host.Commands
{
    /// <summary>
    /// Key table entry of the command that associates the active page with the set of the digit pressed.
    /// </summary>
    internal sealed class SetAssociationForActivePageKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SetAssociationForActivePage;

        /// <summary>
        /// Only Ctrl+Alt+Shift with the top-row digits 1 to 9 is bound. There is no binding for 0
        /// or for the keypad digits, so exactly nine sets can be reached by key.
        /// </summary>
        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.D1, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift), (Key.D2, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift), (Key.D3, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift), (Key.D4, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift), (Key.D5, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift), (Key.D6, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift), (Key.D7, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift), (Key.D8, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift), (Key.D9, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift) };
    }
}
