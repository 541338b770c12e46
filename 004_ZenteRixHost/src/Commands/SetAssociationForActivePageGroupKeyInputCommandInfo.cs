using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Host.Input;

namespace ZenteRix.Host.Commands
{
    /// <summary>
    /// Key table entry of the command that associates the page group with the set of the digit pressed.
    /// </summary>
    internal sealed class SetAssociationForActivePageGroupKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SetAssociationForActivePageGroup;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.D1, ModifierKeys.Alt), (Key.D2, ModifierKeys.Alt), (Key.D3, ModifierKeys.Alt), (Key.D4, ModifierKeys.Alt), (Key.D5, ModifierKeys.Alt), (Key.D6, ModifierKeys.Alt), (Key.D7, ModifierKeys.Alt), (Key.D8, ModifierKeys.Alt), (Key.D9, ModifierKeys.Alt) };
    }
}
