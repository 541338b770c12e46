using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Host.Input;

namespace ZenteRix.Host.Commands
{
    /// <summary>
    /// Key table entry of the command that clears the active display's set association.
    /// </summary>
    internal sealed class SetAssociationToNoneForActiveDisplayKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SetAssociationToNoneForActiveDisplay;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.D0, ModifierKeys.Alt | ModifierKeys.Shift) };
    }
}
