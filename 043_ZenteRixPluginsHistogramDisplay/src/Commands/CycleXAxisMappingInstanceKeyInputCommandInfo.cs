using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.HistogramDisplay.Input;

namespace ZenteRix.Plugins.HistogramDisplay.Commands
{
    /// <summary>
    /// Key table entry of the command that moves the histogram to the next x-axis mapping.
    /// </summary>
    internal sealed class CycleXAxisMappingInstanceKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.CycleXAxisMappingInstance;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.X, ModifierKeys.None) };
    }
}
