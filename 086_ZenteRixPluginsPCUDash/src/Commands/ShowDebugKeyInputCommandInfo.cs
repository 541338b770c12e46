using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.PCUDash.Input;

namespace ZenteRix.Plugins.PCUDash.Commands
{
    /// <summary>
    /// Key table entry of the command that shows the PCU dash's debug output.
    /// </summary>
    internal sealed class ShowDebugKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.ShowDebug;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.D, ModifierKeys.Control | ModifierKeys.Shift) };
    }
}
