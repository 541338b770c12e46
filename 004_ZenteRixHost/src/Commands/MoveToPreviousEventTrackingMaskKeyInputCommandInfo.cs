using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Host.Input;

namespace ZenteRix.Host.Commands
{
    /// <summary>
    /// Key table entry of the command that moves to the previous event tracking mask.
    /// </summary>
    internal sealed class MoveToPreviousEventTrackingMaskKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.MoveToPreviousEventTrackingMask;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Left, ModifierKeys.Alt | ModifierKeys.Shift) };
    }
}
