using System;

namespace ZenteRix.Api
{
    /// <summary>
    /// A value that changed, with the value it had before.
    /// </summary>
    public sealed class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// A change of the value of the thing with the identifier.
        /// </summary>
        public ValueChangedEventArgs(Guid identifier, T oldValue, T newValue)
            : this(oldValue, newValue)
        {
            Identifier = identifier;
        }

        /// <summary>
        /// A change whose earlier value is not told (OldValue is the default).
        /// </summary>
        public ValueChangedEventArgs(T newValue)
            : this(default, newValue)
        {
        }

        public T OldValue { get; }

        public T NewValue { get; }

        /// <summary>
        /// The identifier of the thing whose value changed; empty when the sender did not tell it.
        /// </summary>
        public Guid Identifier { get; }
    }
}
