using System;
using System.Windows.Input;

namespace ZenteRix.Api.Presentation.Input
{
    /// <summary>
    /// A key command as delivered to a handler: the key pressed and the view model it is for.
    /// </summary>
    public sealed class KeyInputInfo : EventArgs, IInputInfo
    {
        public KeyInputInfo(Guid viewModelId, Key key)
        {
            ViewModelId = viewModelId;
            Key = key;
        }

        public KeyInputInfo(Guid viewModelId, Key key, ModifierKeys modifiers)
            : this(viewModelId, key)
        {
            Modifiers = modifiers;
        }

        public Guid ViewModelId { get; }

        public ModifierKeys Modifiers { get; }

        /// <summary>
        /// Set by a preview handler to keep the key from the command handlers.
        /// </summary>
        public bool IsSuppressed { get; set; }

        public Key Key { get; }
    }
}
