using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.F1Timeline.KeyHandling;

namespace ZenteRix.Plugins.F1Timeline.Commands
{
    /// <summary>
    /// Key table entry of the command that zooms the timeline out.
    /// </summary>
    internal sealed class ZoomOutKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.ZoomOut;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Subtract, ModifierKeys.None), (Key.OemMinus, ModifierKeys.None) };
    }
}
