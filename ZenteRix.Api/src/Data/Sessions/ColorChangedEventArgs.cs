using System;
using ZenteRix.Api.Core;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// The colour of a composite session changed.
    /// </summary>
    public sealed class ColorChangedEventArgs : EventArgs
    {
        public ColorChangedEventArgs(Guid identifier, AtlasColor newValue)
        {
            Identifier = identifier;
            NewValue = newValue;
        }

        public Guid Identifier { get; }

        public AtlasColor NewValue { get; }

        /// <summary>
        /// The new colour (the same as <see cref="NewValue"/>, under the name some callers read).
        /// </summary>
        public AtlasColor Color => NewValue;
    }
}
