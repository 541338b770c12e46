using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.Scatterplot.Input;

namespace ZenteRix.Plugins.Scatterplot.Commands
{
    /// <summary>
    /// Key table entry of the command that zooms the scatterplot in.
    /// </summary>
    internal sealed class ZoomInKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.ZoomIn;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.Add, ModifierKeys.None), (Key.OemPlus, ModifierKeys.None) };
    }
}
