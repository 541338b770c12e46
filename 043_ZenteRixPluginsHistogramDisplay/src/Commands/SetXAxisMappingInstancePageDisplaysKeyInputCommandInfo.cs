using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.HistogramDisplay.Input;

namespace ZenteRix.Plugins.HistogramDisplay.Commands
{
    /// <summary>
    /// Key table entry of the command that moves every display of the page to the histogram's next x-axis mapping.
    /// </summary>
    internal sealed class SetXAxisMappingInstancePageDisplaysKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SetXAxisMappingInstancePageDisplays;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.X, ModifierKeys.Shift) };
    }
}
