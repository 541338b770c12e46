/*
 * Creates eight global client-messaging counters under one shared context. Four count invalid
 * messages, exceptions, received messages and sent messages. The other four track received and
 * sent message sizes, per message and as totals, in bytes, and each passes 1000000 as an extra
 * argument. The constructor then sets all eight counters to zero and only after that flags the
 * object as initialised.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
	internal class ClientMessagingCounters : CountersBase, IClientMessagingCounters
	{
		public ClientMessagingCounters() : base("SQL Race Global Counters")
		{
			string globalConfigApplicationContext = "SQL Race Global Counters";

			ClientInvalidMessages = CreateMetricsCounter("%CIM%", globalConfigApplicationContext);
			ClientMessageExceptions = CreateMetricsCounter("%CME%", globalConfigApplicationContext);
			ClientMessagesReceived = CreateMetricsCounter("%CMR%", globalConfigApplicationContext);
			// The four size counters pass 1000000 and "bytes". The four count counters use the
			// two-argument overload.
			ClientMessageReceivedSize = CreateMetricsCounter("%CMRS%", globalConfigApplicationContext, 1000000, "bytes");
			ClientMessageReceivedTotalSize = CreateMetricsCounter("%CMRTS%", globalConfigApplicationContext, 1000000, "bytes");
			ClientMessagesSent = CreateMetricsCounter("%CMS%", globalConfigApplicationContext);
			ClientMessageSentSize = CreateMetricsCounter("%CMSS%", globalConfigApplicationContext, 1000000, "bytes");
			ClientMessageSentTotalSize = CreateMetricsCounter("%CMSTS%", globalConfigApplicationContext, 1000000, "bytes");
			// Must come after every CreateMetricsCounter call, because SetInitialValues calls
			// SetValue on each property and would hit a null reference if any counter were still
			// unassigned.
			SetInitialValues();
			IsInitialized = true;
		}

		public IMetricsCounter2 ClientInvalidMessages { get; private set; }

		public IMetricsCounter2 ClientMessageExceptions { get; private set; }

		public IMetricsCounter2 ClientMessagesReceived { get; private set; }

		public IMetricsCounter2 ClientMessageReceivedTotalSize { get; private set; }

		public IMetricsCounter2 ClientMessagesSent { get; private set; }

		public IMetricsCounter2 ClientMessageSentSize { get; private set; }

		public IMetricsCounter2 ClientMessageSentTotalSize { get; private set; }

		public IMetricsCounter2 ClientMessageReceivedSize { get; private set; }

		/// <summary>
		/// Writes 0 to all eight counters, whatever value CreateMetricsCounter left them with.
		/// </summary>
		private void SetInitialValues()
		{
			ClientInvalidMessages.SetValue(0);
			ClientMessageExceptions.SetValue(0);
			ClientMessageReceivedSize.SetValue(0);
			ClientMessageReceivedTotalSize.SetValue(0);
			ClientMessageSentSize.SetValue(0);
			ClientMessageSentTotalSize.SetValue(0);
			ClientMessagesReceived.SetValue(0);
			ClientMessagesSent.SetValue(0);
		}
	}
}
