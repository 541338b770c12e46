/*
 * Creates the process-wide server messaging counters. All of them use the context "SQL Race Global
 * Counters", which is also the name passed to the base constructor. The constructor builds
 * seventeen counters, then calls SetInitialValues to zero the general server counters, and sets
 * IsInitialized last. The size counters carry the unit "bytes". The other counters are created
 * without a unit or with only a numeric argument.
 */
using PRIDETIX.SqlRace.Common.Performance;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class ServerMessagingCounters : CountersBase, IServerMessagingCounters
    {
        public ServerMessagingCounters() : base("SQL Race Global Counters")
        {
            // Repeats the string given to the base constructor, so every counter here and the base
            // share one context name.
            const string sqlRaceGlobalCountersSessionIdentifier = "SQL Race Global Counters";

            // The numeric third argument varies by counter: 500 for errors, 100 for sessions and
            // subscribed clients, and 1000000 for the size and the PDA, timerange and event
            // message counters. The plain message counts omit it.
            ServerErrors = CreateMetricsCounter("%SER%", sqlRaceGlobalCountersSessionIdentifier, 500);
            ServerSessions = CreateMetricsCounter("%SS%", sqlRaceGlobalCountersSessionIdentifier, 100);
            ServerSubscribedClients = CreateMetricsCounter("%SSC%", sqlRaceGlobalCountersSessionIdentifier, 100);
            ServerInvalidMessages = CreateMetricsCounter("%SIM%", sqlRaceGlobalCountersSessionIdentifier);
            ServerMessageExceptions = CreateMetricsCounter("%SME%", sqlRaceGlobalCountersSessionIdentifier);
            ServerMessagesReceived = CreateMetricsCounter("%SMR%", sqlRaceGlobalCountersSessionIdentifier);
            ServerMessageReceivedSize = CreateMetricsCounter("%SMRS%", sqlRaceGlobalCountersSessionIdentifier, 1000000, "bytes");
            ServerMessageReceivedTotalSize = CreateMetricsCounter("%SMRTS%", sqlRaceGlobalCountersSessionIdentifier, 1000000, "bytes");
            ServerMessagesSent = CreateMetricsCounter("%SMS%", sqlRaceGlobalCountersSessionIdentifier);
            ServerMessageSentSize = CreateMetricsCounter("%SMSS%", sqlRaceGlobalCountersSessionIdentifier, 1000000, "bytes");
            ServerMessageSentTotalSize = CreateMetricsCounter("%SMSTS%", sqlRaceGlobalCountersSessionIdentifier, 1000000, "bytes");

            ServerPdaRequestDataMessages = CreateMetricsCounter("%SMPPD%", sqlRaceGlobalCountersSessionIdentifier, 1000000);
            ServerPdaRequestSamplesMessages = CreateMetricsCounter("%SMPPS%", sqlRaceGlobalCountersSessionIdentifier, 1000000);
            ServerPdaRequestTimerangeMessages = CreateMetricsCounter("%SMPPET%", sqlRaceGlobalCountersSessionIdentifier, 1000000);
            ServerPdaRequestStatsMessages = CreateMetricsCounter("%SMPPST%", sqlRaceGlobalCountersSessionIdentifier, 1000000);
            ServerSessionTimerangeRequestMessages = CreateMetricsCounter("%SMPSET%", sqlRaceGlobalCountersSessionIdentifier, 1000000);
            ServerEventDataMessages = CreateMetricsCounter("%SMPED%", sqlRaceGlobalCountersSessionIdentifier, 1000000);

            // Must run after every counter is created, since it calls SetValue on them; moving it
            // above any creation line would hit a null property.
            SetInitialValues();

            // Set last, so the flag is true only once all seventeen counters exist and
            // SetInitialValues has run.
            IsInitialized = true;
        }

        /// <summary>
        /// Every counter property has a private setter, so only the constructor assigns them.
        /// </summary>
        public IMetricsCounter2 ServerEventDataMessages { get; private set; }

        public IMetricsCounter2 ServerSessionTimerangeRequestMessages { get; private set; }

        public IMetricsCounter2 ServerPdaRequestDataMessages { get; private set; }

        public IMetricsCounter2 ServerPdaRequestSamplesMessages { get; private set; }
        
        public IMetricsCounter2 ServerPdaRequestTimerangeMessages { get; private set; }

        public IMetricsCounter2 ServerPdaRequestStatsMessages { get; private set; }



        public IMetricsCounter2 ServerErrors { get; private set; }
        
        public IMetricsCounter2 ServerSessions { get; private set; }
        
        public IMetricsCounter2 ServerSubscribedClients { get; private set; }
        
        public IMetricsCounter2 ServerInvalidMessages { get; private set; }

        public IMetricsCounter2 ServerMessageExceptions { get; private set; }

        public IMetricsCounter2 ServerMessagesReceived { get; private set; }

        public IMetricsCounter2 ServerMessageReceivedTotalSize { get; private set; }

        public IMetricsCounter2 ServerMessagesSent { get; private set; }

        public IMetricsCounter2 ServerMessageSentSize { get; private set; }
        
        public IMetricsCounter2 ServerMessageSentTotalSize { get; private set; }

        public IMetricsCounter2 ServerMessageReceivedSize { get; private set; }

        /// <summary>
        /// Starts the eleven general server counters at zero.
        /// </summary>
        private void SetInitialValues()
        {
            ServerErrors.SetValue(0);
            ServerInvalidMessages.SetValue(0);
            ServerMessageExceptions.SetValue(0);
            ServerMessageReceivedSize.SetValue(0);
            ServerMessageReceivedTotalSize.SetValue(0);
            ServerMessageSentSize.SetValue(0);
            ServerMessageSentTotalSize.SetValue(0);
            ServerMessagesReceived.SetValue(0);
            ServerMessagesSent.SetValue(0);
            ServerSessions.SetValue(0);
            ServerSubscribedClients.SetValue(0);
        }
    }
}
