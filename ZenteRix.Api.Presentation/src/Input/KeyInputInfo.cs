using System;
using System.Windows.Input;

namespace ZenteRix.Api.Presentation.Input
{
    /// <summary>
    /// A key command as delivered to a handler: the key pressed and the view model it is for.
    /// </summary>
    public sealed class KeyInputInfo : EventArgs
    {
        public KeyInputInfo(Guid viewModelId, Key key)
        {
            ViewModelId = viewModelId;
            Key = key;
        }

        public Guid ViewModelId { get; }

        public Key Key { get; }
    }
}
