using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.CountdownTimerDisplay.Input;

namespace ZenteRix.Plugins.CountdownTimerDisplay.Commands
{
    /// <summary>
    /// Key table entry of the command that opens the countdown timer display's properties.
    /// </summary>
    internal sealed class ShowDisplayPropertiesKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.ShowDisplayProperties;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.F4, ModifierKeys.None) };
    }
}
