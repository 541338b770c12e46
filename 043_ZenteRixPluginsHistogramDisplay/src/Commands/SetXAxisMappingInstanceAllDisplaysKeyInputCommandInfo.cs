using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.HistogramDisplay.Input;

namespace ZenteRix.Plugins.HistogramDisplay.Commands
{
    /// <summary>
    /// Key table entry of the command that moves every display of the workbook to the histogram's next x-axis mapping.
    /// </summary>
    internal sealed class SetXAxisMappingInstanceAllDisplaysKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.SetXAxisMappingInstanceAllDisplays;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.X, ModifierKeys.Control | ModifierKeys.Shift) };
    }
}
