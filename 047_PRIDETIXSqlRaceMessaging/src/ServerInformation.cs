using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Messaging;

/// <summary>
/// Holds a server's port, protocol version and message handlers, all taken from an
/// IMessageProcessor at construction.
/// </summary>
internal class ServerInformation
{
	#region Constructors

	public ServerInformation(MessageVersion version, int portNumber, IMessageProcessor processor)
	{
		// The method groups are bound to this processor instance. The setters are private, so the
		// handlers cannot be replaced later.
		ProcessOneWayMessage = processor.ProcessOneWayMessage;
		ProcessOneWayMessages = processor.ProcessOneWayMessages;
		PortNumber = portNumber;
		ProcessMessage = processor.ProcessMessage;
		Version = version;
	}

	#endregion Constructors

	#region Properties

	/// <summary>
	/// Gets the integer value of the port to use to accept protocol messages from clients.
	/// </summary>
	public int PortNumber { get; private set; }

	/// <summary>
	/// Gets the Func that will be notified with received messages and is expected to 
	/// provide a response - true for two way messages
	/// </summary>
	public Func<Guid, MessageBase, MessageBase> ProcessMessage { get;  private set; }

	/// <summary>
	/// Gets the delegate that will be notified of one way protocol messages.
	/// </summary>
	public Action<Guid, MessageBase> ProcessOneWayMessage { get; private set; }

	/// <summary>
	/// Gets the delegate that will be notified of one way protocol messages as a batch.
	/// </summary>
	public Action<Guid, List<MessageBase>> ProcessOneWayMessages { get; private set; }

	/// <summary>
	/// Gets the protocol version that the server understands.
	/// </summary>
	public MessageVersion Version { get; private set; }

	#endregion Properties
}
