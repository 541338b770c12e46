using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Host.Input;

namespace ZenteRix.Host.Commands
{
    /// <summary>
    /// Key table entry of the command that adds a new page to the workbook.
    /// </summary>
    internal sealed class NewPageKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.NewPage;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Insert, ModifierKeys.None) };
    }
}
