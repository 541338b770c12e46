using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A session detail (a named property of the session) changed.
    /// </summary>
    public sealed class SessionDetailChangedEventArgs : EventArgs
    {
        public SessionDetailChangedEventArgs(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
