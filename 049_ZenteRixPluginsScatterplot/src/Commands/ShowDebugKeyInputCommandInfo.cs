using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.Scatterplot.Input;

namespace ZenteRix.Plugins.Scatterplot.Commands
{
    /// <summary>
    /// Key table entry of the command that shows the scatterplot's debug information.
    /// </summary>
    internal sealed class ShowDebugKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.ShowDebug;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.D, ModifierKeys.Control | ModifierKeys.Shift) };
    }
}
