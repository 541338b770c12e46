using System;
using System.Collections.Generic;
using System.Windows.Input;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.Scatterplot.Input;

namespace ZenteRix.Plugins.Scatterplot.Commands
{
    /// <summary>
    /// Key table entry of the command that redoes the last undone scatterplot zoom.
    /// </summary>
    internal sealed class RedoZoomKeyInputCommandInfo : IKeyInputCommandInfo
    {
        public Guid CommandId => InputCommandId.RedoZoom;

        public IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; } = new[] { (Key.R, ModifierKeys.Control | ModifierKeys.Shift) };
    }
}
