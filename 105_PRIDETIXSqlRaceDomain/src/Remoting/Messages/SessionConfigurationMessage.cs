using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{
    /// <summary>
    /// Carries a configuration added to a session to the clients subscribed to it. The user name
    /// is settable so one message can be sent to each subscription with its own user name.
    /// </summary>
    internal class SessionConfigurationMessage : MessageBase
    {
        public SessionConfigurationMessage(string userName, string connectionString, SessionKey key,
            IEnumerable<ParameterBase> parameters, IEnumerable<ApplicationGroup> applicationGroups, IEnumerable<ParameterGroup> parameterGroups,
            IEnumerable<ConversionBase> conversions, IEnumerable<IChannel> channels, IEnumerable<EventDefinition> eventDefinitions,
            IEnumerable<ErrorDefinition> errorDefinitions)
            : base(MessageEntityType.SessionConfigurationMessage, key)
        {
            UserName = userName;
            ConnectionString = connectionString;
            // Holds the same session key that is passed to the base as the message key.
            Key = key;
            // Each sequence is enumerated once here into a new list, so later changes to the
            // source do not alter the message. A null sequence throws ArgumentNullException from
            // ToList.
            Parameters = parameters.ToList();
            ApplicationGroups = applicationGroups.ToList();
            ParameterGroups = parameterGroups.ToList();
            Conversions = conversions.ToList();
            Channels = channels.ToList();
            EventDefinitions = eventDefinitions.ToList();
            ErrorDefinitions = errorDefinitions.ToList();
        }

        /// <summary>
        /// The only mutable member. Because one instance is reused per subscription, a new user
        /// name also shows in any earlier send that still holds this message.
        /// </summary>
        public string UserName { get; set; }

        public string ConnectionString { get; }

        public SessionKey Key { get; }

        public IList<ParameterBase> Parameters { get; }

        public IList<ApplicationGroup> ApplicationGroups { get; }

        public IList<ParameterGroup> ParameterGroups { get; }

        public IList<ConversionBase> Conversions { get; }

        public IList<IChannel> Channels { get; }

        public IList<EventDefinition> EventDefinitions { get; }

        public IList<ErrorDefinition> ErrorDefinitions { get; }
    }
}
