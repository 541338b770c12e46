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
        /// A change whose earlier value is not told (OldValue is the default).
        /// </summary>
        public ValueChangedEventArgs(T newValue)
            : this(default, newValue)
        {
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
