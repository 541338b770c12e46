/*
 * Defines an exception that carries up to two version strings alongside the usual message and
 * optional inner exception; any constructor that takes fewer versions leaves the missing version
 * properties null.
 */
namespace PRIDETIX.SqlRace.Domain.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    public class CompatabilityException : Exception, ISerializable
    {
        public CompatabilityException()
        {
        }

        public CompatabilityException(string message)
            : base(message)
        {
        }

        public CompatabilityException(string message, string version1)
            : base(message)
        {
            Version1 = version1;
        }

        public CompatabilityException(string message, string version1, string version2)
            : base(message)
        {
            Version1 = version1;
            Version2 = version2;
        }

        public CompatabilityException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public CompatabilityException(string message, Exception inner, string version1)
            : base(message, inner)
        {
            Version1 = version1;
        }

        public CompatabilityException(string message, Exception inner, string version1, string version2)
            : base(message, inner)
        {
            Version1 = version1;
            Version2 = version2;
        }

        /// <summary>
        /// Deserialization constructor: the base class restores the message and inner exception,
        /// then the two version strings are read from the serialization data under the names
        /// "Version1" and "Version2".
        /// </summary>
        protected CompatabilityException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
            // retrieve information
            Version1 = info.GetString("Version1");
            Version2 = info.GetString("Version2");
        }

        /// <summary>
        /// The private setter means only the constructors assign the versions, so they stay fixed
        /// once the exception exists.
        /// </summary>
        public string Version1 { get; private set; }
        public string Version2 { get; private set; }
    }
}
