using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Host.Input;

namespace ZenteRix.Host.Commands
{
    /// <summary>
    /// Key table entry of the command that clears the active page's set association.
    /// </summary>
    internal sealed class SetAssociationToNoneForActivePageKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SetAssociationToNoneForActivePage;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.D0, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift) };
    }
}
