using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.ExportData.Input;

namespace ZenteRix.Plugins.ExportData.Commands
{
    /// <summary>
    /// Key table entry of the command that opens the export manager.
    /// </summary>
    internal sealed class OpenExportManagerKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.OpenExportManager;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.E, ModifierKeys.Control) };
    }
}
