using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Defined for sessions in a composite session so that exceptions can be tied back to 
    /// a session which may be non primary.
    /// </summary>
    [Serializable]
    public class CompositeSessionException : Exception
    {
        /// <summary>
        /// Fully define method to construct a composite session exception.
        /// </summary>
        /// <param name="key">The key of the composite session</param>
        /// <param name="message">The message of the @exception</param>
        public CompositeSessionException(CompositeSessionKey key, string message) : base(message)
        {
            // The key lets a handler find which session failed, including a non-primary one. A
            // duplicate key on Add is reported this way.
            Key = key;
        }

        /// <summary>
        /// The key to the session to which the exception is linked.
        /// </summary>
        public CompositeSessionKey Key { get; private set; }
    }
}
