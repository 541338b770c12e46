namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    using System;

    /// <summary>
    /// Exception class for virtual parameters
    /// </summary>
    public class VirtualParameterException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualParameterException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public VirtualParameterException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualParameterException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner exception.</param>
        public VirtualParameterException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
