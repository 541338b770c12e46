/*
 * Exception for activation failures in the IoC namespace; its constructors only pass message and
 * inner exception to Exception.
 */
using System;

namespace PRIDETIX.SqlRace.Common.IoC
{
    class ActivationException : Exception
    {
        public ActivationException()
        {
        }

        public ActivationException(string message) : base(message)
        {
        }

        public ActivationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
