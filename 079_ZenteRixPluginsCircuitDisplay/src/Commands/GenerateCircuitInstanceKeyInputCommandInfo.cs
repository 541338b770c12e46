using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;

namespace ZenteRix.Plugins.CircuitDisplay.Commands
{
    /// <summary>
    /// Key table entry of the command that generates the circuit from the session.
    /// </summary>
    internal sealed class GenerateCircuitInstanceKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.GenerateCircuitInstance;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.G, ModifierKeys.Control | ModifierKeys.Shift) };
    }
}
