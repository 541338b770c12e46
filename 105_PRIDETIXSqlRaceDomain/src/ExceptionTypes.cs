/*
 * Defines three exception types for configuration sets that were already committed, already exist,
 * or failed to save. Each type puts the identifier into a fixed message and also keeps it in its
 * own Identifier property. Each type has two constructors: one takes just the identifier, the
 * other also wraps an inner exception.
 */
using System;

namespace PRIDETIX.SqlRace.Domain
{
    [Serializable]
    public class ConfigurationCommittedException : Exception
    {
        /// <summary>
        /// string.Concat treats a null identifier as empty, so the message is still built and
        /// Identifier is simply null.
        /// </summary>
        public ConfigurationCommittedException(string identifier)
            : base(string.Concat("This configuration set identifer ", identifier,
                                 " had already been committed and cannot be changed."))
        {
            this.Identifier = identifier;
        }

        public ConfigurationCommittedException(string identifier, Exception inner)
            : base(string.Concat("This configuration set identifer ", identifier,
                                 " had already been committed and cannot be changed."), inner)
        {
            this.Identifier = identifier;
        }

        /// <summary>
        /// Holds the identifier exactly as passed, so callers can read it without parsing the
        /// message.
        /// </summary>
        public String Identifier { get; private set; }
    }

    [Serializable]
    public class ConfigurationSetAlreadyExistsException : Exception
    {
        public ConfigurationSetAlreadyExistsException(string identifier)
            : base(string.Concat("A ConfigurationSet with identifier ", identifier, " already exists"))
        {
            this.Identifier = identifier;
        }

        /// <summary>
        /// The inner exception keeps the underlying save or lookup failure for callers that inspect
        /// InnerException.
        /// </summary>
        public ConfigurationSetAlreadyExistsException(string identifier, Exception inner)
            : base(string.Concat("A ConfigurationSet with identifier ", identifier, " already exists"), inner)
        {
            this.Identifier = identifier;
        }

        public String Identifier { get; private set; }
    }

    [Serializable]
    public class SaveConfigurationSetException : Exception
    {
        public SaveConfigurationSetException(string identifier)
            : base(string.Concat("Saving ConfigurationSet with identifier ", identifier, " failed"))
        {
            this.Identifier = identifier;
        }

        public SaveConfigurationSetException(string identifier, Exception inner)
            : base(string.Concat("Saving ConfigurationSet with identifier ", identifier, " failed"), inner)
        {
            this.Identifier = identifier;
        }

        public String Identifier { get; private set; }
    }
}
