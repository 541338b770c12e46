/*
 * Converts dashboard protocol messages to and from DashboardProtocolStream data. The read side
 * handles batch envelopes, parameter data, server status, session status and version messages. The
 * write side produces version and parameter request bodies without their type byte. Parameter data
 * and session status arrive as lists of strings, with the fields in each string separated by '|'.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ZenteRix.Plugins.Dashboard.Viewer.Communication.Messages;
using ZenteRix.Plugins.Dashboard.Viewer.Extensions;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication.Messages;
using ZenteRix.Plugins.Dashboard.Viewer.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Communication;

internal class ClientProtocol : IClientProtocol
{
	private readonly char[] delimiters = new[]
	{
		'|'
	}; // delimiters

	/// <summary>
	/// A batch body is a byte array that holds an Int32 count followed by that many entries, each
	/// made of a type byte and a byte array.
	/// </summary>
	public void DeserializeBatchMessage(DashboardProtocolStream inputStream, BatchedMessageDeserializer deserializer)
	{
		byte[] bytes = inputStream.ReadByteArray();
		using var dataStream = new DashboardProtocolStream(new MemoryStream(bytes));

		int count = dataStream.ReadInt32();
		// Each entry takes at least one byte, so a count above the byte length cannot be valid.
		// For example, 10 bytes cannot hold 11 entries.
		if (count < 0 || count > bytes.Length)
		{
			throw new IOException($"BatchMessage count is invalid; {count} entries in {bytes.Length} bytes");
		}

		for (int i = 0; i < count; i++)
		{
			var type = (MessageType)(byte)dataStream.ReadByte();
			// Each entry gets its own stream over just its bytes, so the delegate cannot read into
			// the next entry.
			using var msgStrm = new DashboardProtocolStream(new MemoryStream(dataStream.ReadByteArray()));
			deserializer(type, msgStrm);
		}
	} // DeserializeBatchMessage

	public ParameterDataMessage DeserializeParameterDataMessage(DashboardProtocolStream stream)
	{
		var data = new Dictionary<string, DashboardData>(48);
		string sessionKey = stream.ReadStringUTF8();
		foreach (string str in stream.ReadStringListUTF8())
		{
			// The record format is Identifier|Raw|Converted with an optional fourth Timestamp
			// field. For example, "A|12|1.2|1000" gives a timestamp of 1000, and fields after the
			// fourth are ignored.
			string[] array = str.Split(delimiters);
			if (array.Length < 3)
			{
				throw new IOException($"ParameterDataMessage component is invalid; only {array.Length} pieces");
			}

			var dashboardData = new DashboardData
			{
				SessionKey = sessionKey,
				Identifier = array[0],
				RawData = array[1],
				ConvertedValue = array[2]
			};

			if (array.Length >= 4)
			{
				// If parsing fails, TryParse sets Timestamp to 0, and the record is still kept.
				long.TryParse(array[3], out dashboardData.Timestamp);
			}

			// When an identifier repeats, the later record replaces the earlier one.
			data[dashboardData.Identifier] = dashboardData;
		}

		return new ParameterDataMessage(sessionKey, data);
	} // DeserializeParameterDataMessage

	public ServerStatusMessage DeserializeServerStatusMessage(DashboardProtocolStream stream)
	{
		string status = stream.ReadStringUTF8();

		return new ServerStatusMessage(status);
	} // DeserializeServerStatusMessage

	public SessionStatusMessage DeserializeSessionStatusMessage(DashboardProtocolStream stream)
	{
		var list = new Dictionary<string, string>();
		foreach (string text in stream.ReadStringListUTF8())
		{
			// Records have the form key|value; pieces after the second are ignored, and when a key
			// repeats the last value wins.
			string[] array = text.Split(delimiters);
			if (array.Length < 2)
			{
				throw new IOException($"SessionStatusMessage component is invalid; only {array.Length} pieces");
			}

			string key = array[0];
			string value = array[1];
			list[key] = value;
		}

		return new SessionStatusMessage(list);
	} // DeserializeSessionStatusMessage

	public VersionMessage DeserializeVersionMessage(DashboardProtocolStream stream)
	{
		byte messageVersion = (byte)stream.ReadByte();
		// Reads with ReadString rather than the UTF-8 reader, matching the WriteString call in
		// SerializeVersionMessage.
		string productVersion = stream.ReadString();

		return new VersionMessage(messageVersion, productVersion);
	} // DeserializeVersionMessage

	public void SerializeParameterRequestMessage(Stream output, ParameterRequestMessage msg)
	{
		// Writes only the body; ClientChannel writes the type byte before calling this.
		output.WriteStringListUTF8(msg.Parameters);
	} // SerializeParameterRequestMessage

	public void SerializeVersionMessage(Stream output, VersionMessage msg)
	{
		output.WriteByte(msg.MessageVersion);
		output.WriteString(msg.ProductVersion);
	} // SerializeVersionMessage
} // ClientProtocol
