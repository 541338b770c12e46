using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Host.Input;

namespace ZenteRix.Host.Commands
{
    /// <summary>
    /// Key table entry of the command that moves to the next event tracking mask.
    /// </summary>
    internal sealed class MoveToNextEventTrackingMaskKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.MoveToNextEventTrackingMask;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Right, ModifierKeys.Alt | ModifierKeys.Shift) };
    }
}
