/*
 * Records Prometheus metrics for the server message channel: per-message counts, byte sizes and
 * processing time, receive errors by socket error and exception type, and the current
 * connected-client count. Each public method builds a label-value array through one of the private
 * Extract helpers, then updates the static metrics created when the type is initialised. Values
 * are matched to label names by position. So every array an Extract helper returns must have the
 * same length and order as the label-name array its metric was created with.
 */
namespace PRIDETIX.SqlRace.Messaging;

using System;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Net.Sockets;
using Prometheus;

internal static class ServerChannel2Metrics
{
	/// <summary>
	/// Unlike ProtocolLabelNames, these carry no client address or protocol-version labels. One
	/// summary series therefore covers all clients exchanging the same message pair.
	/// </summary>
	private static readonly string[] SummaryLabelNames = {
		"api_version",
		"received_message_type",
		"sent_message_type",
	};

	private static readonly string[] ProtocolLabelNames = {
		"client_ip", 
		"client_protocol_version",
		"server_protocol_version",
		"api_version",
		"received_message_type",
		"is_one_way",
		"sent_message_type",
	};

	private static readonly string[] NetworkLabelNames = {
		"client_ip",
		"client_protocol_version",
		"server_protocol_version",
		"api_version",
		"socket_error",
		"exception_type",
	};

	/// <summary>
	/// Placeholder label value used wherever the client, its remote address or the exception is
	/// missing, so no label value is ever null.
	/// </summary>
	private const string UnavailableLabel = "(Unavailable)";

	private static readonly Counter ReceivedMessageCounter = Metrics.CreateCounter(
		"server_channel_received_message_total",
		"The number of received messages",
		ProtocolLabelNames);

	private static readonly Counter ReceivedMessageBytesCounter = Metrics.CreateCounter(
		"server_channel_received_message_bytes_total",
		"The size of the received messages",
		ProtocolLabelNames);

	private static readonly Counter SentMessageCounter = Metrics.CreateCounter(
		"server_channel_sent_message_total",
		"The number of sent messages",
		ProtocolLabelNames);

	private static readonly Counter SentMessageBytesCounter = Metrics.CreateCounter(
		"server_channel_sent_message_bytes_total",
		"The size of the sent messages",
		ProtocolLabelNames);

	private static readonly Summary ProcessingDurationSummary = Metrics.CreateSummary(
		"server_channel_processing_duration_seconds",
		"The time taken to receive, process and response to a message",
		SummaryLabelNames);

	private static readonly Summary ReceivedMessageBytesSummary = Metrics.CreateSummary(
		"server_channel_received_message_bytes_summary",
		"The size of the received messages",
		SummaryLabelNames);

	private static readonly Summary SentMessageBytesSummary = Metrics.CreateSummary(
		"server_channel_sent_message_bytes_summary",
		"The size of the sent messages",
		SummaryLabelNames);

	private static readonly Counter ReceiveErrorCounter = Metrics.CreateCounter(
		"server_channel_receive_error_total",
		"The count of receive errors by client by exception type",
		NetworkLabelNames);

	/// <summary>
	/// Unlabelled gauge; UpdateConnectedClientCount overwrites it with an absolute count rather
	/// than incrementing it.
	/// </summary>
	private static readonly Gauge ConnectedClients = Metrics.CreateGauge(
		"server_channel_connected_clients",
		"The number of currently connected clients");

	public static void LogReceivedMessageProcessed(SocketWrapper2 connectedClient, DataMessage receivedMessage,
		bool isOneWay, MessageBase? sentMessage, int bytesSent, long stopwatchElapsedMilliseconds)
	{
		var protocolLabels = ExtractProtocolLabels(connectedClient, receivedMessage.MessageType, isOneWay,
			sentMessage?.MessageType);

		var summaryLabels = ExtractSummaryLabels(receivedMessage.MessageType, sentMessage?.MessageType);

		ReceivedMessageCounter.Labels(protocolLabels).Inc();
		// A received message with a null payload counts as zero bytes, but ReceivedMessageCounter
		// still counts it once.
		ReceivedMessageBytesCounter.Labels(protocolLabels).Inc(receivedMessage.Message?.Length ?? 0);
		ReceivedMessageBytesSummary.Labels(summaryLabels).Observe(receivedMessage.Message?.Length ?? 0);

		// The three sent metrics only move when bytesSent is above zero. A call with 0 leaves them
		// untouched, even though its protocol labels were already built with the sent type or an
		// empty string.
		if (bytesSent > 0)
		{
			SentMessageCounter.Labels(protocolLabels).Inc();
			SentMessageBytesCounter.Labels(protocolLabels).Inc(bytesSent);
			SentMessageBytesSummary.Labels(summaryLabels).Observe(bytesSent);
		}

		// The elapsed time arrives in milliseconds and is divided by 1000.0 for the seconds-based
		// summary, e.g. 1250 ms is observed as 1.25.
		ProcessingDurationSummary.Labels(summaryLabels).Observe(stopwatchElapsedMilliseconds / 1000.0);
	}

	public static void LogReceiveError(SocketWrapper2? client, SocketError socketError, Exception? exception)
	{
		var labels = ExtractReceiveErrorLabels(client, socketError, exception);

		ReceiveErrorCounter.Labels(labels).Inc();
	}

	public static void UpdateConnectedClientCount(int connectedClients)
	{
		ConnectedClients.Set(connectedClients);
	}

	/// <summary>
	/// Order follows SummaryLabelNames: product version, received type, then sent type, which is an
	/// empty string when no reply message was given.
	/// </summary>
	private static string[] ExtractSummaryLabels(MessageEntityType receivedMessageType,
		MessageEntityType? sentMessageType)
	{
		return new[] {
			VersionInformation.GetProductVersion(),
			receivedMessageType.ToString(),
			sentMessageType?.ToString() ?? string.Empty
		};
	}

	/// <summary>
	/// Seven values in ProtocolLabelNames order. A missing remote address becomes the placeholder,
	/// and isOneWay is rendered by bool.ToString as True or False.
	/// </summary>
	private static string[] ExtractProtocolLabels(SocketWrapper2 client, MessageEntityType receivedMessageType,
		bool isOneWay, MessageEntityType? sentMessageType)
	{
		return new[] {
			client.RemoteIpAddress?.ToString() ?? UnavailableLabel,
			client.TargetVersion.ToString(),
			client.ServerVersion.ToString(),
			VersionInformation.GetProductVersion(),
			receivedMessageType.ToString(),
			isOneWay.ToString(),
			sentMessageType.HasValue ? sentMessageType.Value.ToString() : string.Empty
		};
	}

	private static string[] ExtractReceiveErrorLabels(SocketWrapper2? client, SocketError socketError, Exception? exception)
	{
		// With no client, all six NetworkLabelNames values are the placeholder, including
		// socket_error and exception_type. All such errors therefore fall into one series.
		if (client == null)
		{
			return new[] {
				UnavailableLabel,
				UnavailableLabel,
				UnavailableLabel,
				UnavailableLabel,
				UnavailableLabel,
				UnavailableLabel,
			};
		}
		// exception_type uses the full type name from Type.ToString, e.g. System.IO.IOException,
		// or the placeholder when no exception was passed.
		return new[] {
			client.RemoteIpAddress?.ToString() ?? UnavailableLabel,
			client.TargetVersion.ToString(),
			client.ServerVersion.ToString(),
			VersionInformation.GetProductVersion(),
			socketError.ToString(),
			exception?.GetType().ToString() ?? UnavailableLabel,
		};
	}
}
