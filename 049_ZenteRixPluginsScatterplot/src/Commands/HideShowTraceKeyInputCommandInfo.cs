using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.Scatterplot.Input;

namespace ZenteRix.Plugins.Scatterplot.Commands
{
    /// <summary>
    /// Key table entry of the command that hides or shows the selected scatterplot traces.
    /// </summary>
    internal sealed class HideShowTraceKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.HideShowTrace;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.H, ModifierKeys.None) };
    }
}
