using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.Scatterplot.Input;

namespace ZenteRix.Plugins.Scatterplot.Commands
{
    /// <summary>
    /// Key table entry of the command that prints the scatterplot through the print dialog.
    /// </summary>
    internal sealed class PrintKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.Print;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.P, ModifierKeys.Control | ModifierKeys.Alt) };
    }
}
