/*
 * Declares the contract for decoding incoming dashboard protocol messages and encoding outgoing
 * ones.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Communication
{
	using System.IO;
	using Interfaces.Communication.Messages;
	using Messages;
	using Models;

	/// <summary>
	/// Invoked once per sub-message that DeserializeBatchMessage finds, with its type and a stream
	/// scoped to that sub-message. MessageHandler passes a lambda here that dispatches each
	/// sub-message recursively.
	/// </summary>
	internal delegate void BatchedMessageDeserializer(MessageType type, DashboardProtocolStream subStream);

	internal interface IClientProtocol
	{
		void DeserializeBatchMessage(DashboardProtocolStream input, BatchedMessageDeserializer deserializer);

		ParameterDataMessage DeserializeParameterDataMessage(DashboardProtocolStream input);

		ServerStatusMessage DeserializeServerStatusMessage(DashboardProtocolStream input);

		SessionStatusMessage DeserializeSessionStatusMessage(DashboardProtocolStream input);

		VersionMessage DeserializeVersionMessage(DashboardProtocolStream input);

        void SerializeVersionMessage(Stream output, VersionMessage msg);

        void SerializeParameterRequestMessage(Stream output, ParameterRequestMessage msg);
	}
}
