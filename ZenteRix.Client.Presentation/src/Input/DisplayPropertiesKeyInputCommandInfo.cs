using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;

namespace ZenteRix.Client.Presentation.Input
{
    /// <summary>
    /// Key table entry of the command that opens the active display's properties for the display types that
    /// <see cref="KeyActionService.RegisterDisplayPropertiesKeyHandler{TViewModel}"/> registers (F4, as the displays' own
    /// display properties commands).
    /// </summary>
    internal sealed class DisplayPropertiesKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => KeyActionService.DisplayPropertiesCommandId;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.F4, ModifierKeys.None) };
    }
}
