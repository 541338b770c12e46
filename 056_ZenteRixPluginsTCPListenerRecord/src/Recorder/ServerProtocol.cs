/*
 * Reads the binary wire protocol from a stream. Each message starts with an 8-byte header holding
 * type, version and total size. ReadMessageHeader must be called first, because the body length
 * passed to the Deserialize methods comes from header.MessageSize. Every body starts with an
 * 8-byte timestamp. Config bodies become trimmed ASCII text after the timestamp, data bodies are
 * passed on whole, and lap bodies are parsed field by field after it.
 */
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.TCPListenerRecorder.Interfaces;
using ZenteRix.Plugins.TCPListenerRecorder.Messages;
using System;
using System.IO;
using System.Text;
using System.Threading;
using MessageHeader = ZenteRix.Plugins.TCPListenerRecorder.Messages.MessageHeader;

namespace ZenteRix.Plugins.TCPListenerRecorder.Recorder
{
	internal sealed class ServerProtocol : IServerProtocol
	{
		private const ushort CurrentProtocolVersion = 2;
		private const ushort HeaderBytesExcludingTimestamp = 8;
		private const ushort TimestampLength = 8;
		private const int ReadChunkSize = 81920;
		public ConfigMessage DeserializeConfigMessage(Stream input, MessageHeader header, CancellationTokenSource cts)
		{
			var buffer = ReadBodyIncludingTimestampFromHeader(input, header);

			// A size-zero header gives a null buffer, and a body shorter than the 8-byte timestamp
			// has no text; both are rejected.
			if (buffer == null || buffer.Length < HeaderBytesExcludingTimestamp)
				throw new IOException("Invalid config message.");

			// Skips the timestamp and keeps the rest as text. For example, a 20-byte body yields
			// 12 bytes of ASCII with trailing NULs trimmed.
			var length = buffer.Length - HeaderBytesExcludingTimestamp;
			var text   = new byte[length];
			Buffer.BlockCopy(buffer, HeaderBytesExcludingTimestamp, text, 0, length);
			return new ConfigMessage(Encoding.ASCII.GetString(text).TrimEnd(new char[]{'\0'}));
		}

		public DataMessage DeserializeDataMessage(Stream input, MessageHeader header, CancellationTokenSource cts)
		{
			var buffer = ReadBodyIncludingTimestampFromHeader(input, header);

			// A header with size zero carries no body, so the caller gets null instead of a
			// message.
			if (buffer == null)
			{
				return null;
			}

			return new DataMessage(buffer);
		}

		public LapMessage DeserializeLapMessage(Stream input, MessageHeader header, CancellationTokenSource cts)
		{
			var buffer = ReadBodyIncludingTimestampFromHeader(input, header);

			if (buffer == null)
			{
				return null;
			}

			var timestamp = ProcessData.GetTimestamp(buffer);

			using (var memoryStream = new MemoryStream(buffer))
			{
				// Lap layout after the timestamp is Int16 number, byte source, Int32 name length,
				// the ASCII name bytes, then a boolean; BinaryReader reads these little-endian.
				memoryStream.Position = TimestampLength;
				using (var reader = new BinaryReader(memoryStream))
				{
					var number       = reader.ReadInt16();
					var source       = reader.ReadByte();
					var textLength   = reader.ReadInt32();

					// A negative length, or one longer than the bytes that remain, fails here with
					// IOException instead of reading past the body.
					if (textLength < 0 || textLength > memoryStream.Length - memoryStream.Position)
						throw new IOException("Invalid lap message.");

					var text         = reader.ReadBytes(textLength);
					var name         = Encoding.ASCII.GetString(text).TrimEnd(new[] { '\0' });
					var countForFastestLap = reader.ReadBoolean();

					return new LapMessage(timestamp, number, source, name, countForFastestLap);
				}
			}
		}

		public MessageHeader ReadMessageHeader(Stream input, CancellationTokenSource cts)
		{
			var buffer = new byte[HeaderBytesExcludingTimestamp];
			var offset = 0;
			int num1;
			do
			{
				// A single Read may return fewer bytes than asked for, so the loop keeps reading
				// until all 8 bytes arrive or the stream returns 0.
				num1 = input.Read(buffer, offset, HeaderBytesExcludingTimestamp - offset);
				offset += num1;
			}
			while ((num1 != 0) && (offset < HeaderBytesExcludingTimestamp));

			// If the stream ends before any header byte, null is returned; if it ends part-way
			// through a header, an exception is thrown.
			if (num1 == 0)
			{
				if (offset <= 0)
				{
					return null;
				}

				throw new EndOfStreamException();
			}


			var value     = new byte[4];
			const  ushort offset1 = 4;
			const  ushort count   = 4;

			Buffer.BlockCopy(buffer, offset1, value, 0, count);

			MessageType messageType;
			ushort      messageVersion;

			// Type (bytes 0–1) and version (bytes 2–3) are built by hand as little-endian. For
			// example, bytes 02 00 give version 2. The size in bytes 4–7 is reversed on big-endian
			// hosts so BitConverter still reads it as little-endian.
			if (BitConverter.IsLittleEndian)
			{
				messageType    = (MessageType)(short)(buffer[0] | ((uint)buffer[1] << 8));
				messageVersion = (ushort)(buffer[2] | ((uint)buffer[3] << 8));
			}
			else
			{
				Array.Reverse(value); //From 2 to 4 bytes so copy and reverse

				messageType    = (MessageType)(short)(buffer[1] | ((uint)buffer[0] << 8));
				messageVersion = (ushort)(buffer[3] | ((uint)buffer[2] << 8));
			}

			var messageSize = BitConverter.ToUInt32(value, 0);

			// A version above 2 also returns null, so the caller cannot tell it apart from the
			// stream ending.
			return messageVersion > CurrentProtocolVersion ? null : new MessageHeader(messageType, messageVersion, messageSize);
		}

		private static byte[] ReadBodyIncludingTimestampFromHeader(Stream input, MessageHeader header)
		{
			if (header.MessageSize == 0)
			{
				return null;
			}

			// MessageSize counts the 8 header bytes as well, so a value below 8, or one whose body
			// would be larger than an array can hold, is rejected.
			if (header.MessageSize < HeaderBytesExcludingTimestamp || header.MessageSize - HeaderBytesExcludingTimestamp > Array.MaxLength)
				throw new IOException($"Invalid message size {header.MessageSize}.");

			//Message size - is the size of the ddis or the session identifier
			var length = (int)(header.MessageSize - HeaderBytesExcludingTimestamp);
			// The buffer starts at min(length, 81920) and doubles up to length as it fills, so a
			// large declared size is not allocated all at once. For example, a length of 200000
			// grows 81920, then 163840, then 200000.
			var buffer = new byte[Math.Min(length, ReadChunkSize)];
			int num1;
			var  offset = 0;
			do
			{
				if (offset == buffer.Length)
					Array.Resize(ref buffer, (int)Math.Min((long)buffer.Length * 2, length));

				num1 = input.Read(buffer, offset, buffer.Length - offset);
				offset += num1;
			}
			while ((num1 != 0) && (offset < length));

			// The stream ended before length bytes arrived, so the body is incomplete.
			if (num1 == 0)
			{
				throw new EndOfStreamException();
			}

			return buffer;
		}
	}
}
