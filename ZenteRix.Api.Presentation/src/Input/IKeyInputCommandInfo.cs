using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ZenteRix.Api.Presentation.Input
{
    /// <summary>
    /// A key command that a part offers; the host and plug-ins register theirs with the container.
    /// </summary>
    public interface IKeyInputCommandInfo
    {
        /// <summary>
        /// The command's fixed id, as the handlers register it.
        /// </summary>
        Guid CommandId { get; }

        /// <summary>
        /// The keys, each with its modifiers, that run the command.
        /// </summary>
        IEnumerable<(Key Key, ModifierKeys Modifiers)> KeyBindings { get; }
    }
}
