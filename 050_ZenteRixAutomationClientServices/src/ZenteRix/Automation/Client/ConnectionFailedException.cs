/*
 * Signals that no service proxy could be obtained, with the three standard exception constructors.
 */
namespace ZenteRix.Automation.Client
{
    using System;

    public class ConnectionFailedException : Exception
    {
        #region Constructors (3)

        /// <summary>
        /// The client base throws this parameterless form, so the exception carries no message.
        /// </summary>
        public ConnectionFailedException() { }

        public ConnectionFailedException(string message) : base(message) { }

        public ConnectionFailedException(string message, Exception inner) : base(message, inner) { }

        #endregion Constructors
    }
}
