using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.Recorders.Common;
using ZenteRix.Plugins.Recorders.Common.Configuration;
using ZenteRix.Plugins.Recorders.Common.Configuration.File;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace ZenteRix.Plugins.TCPListenerRecorder.Recorder
{
	public class ProcessData
	{
		private const  double                          ConvertSecIntoNanoSec                      = 1000000000;
		private const  int                             SessionIdentifierChange5SecTimeout         = 5000;
		private const  uint                            BitsInByte                                 = 8;
		private const  int                             TimestampPosition                          = 8;
		private const  byte                            TriggerSourceStart                         = 3;
		private const  string                          DefaultOutLapName                          = "Out Lap";
		private readonly ConcurrentQueue<byte[]>       dataMessagesQueue                          = new ConcurrentQueue<byte[]>();
		private readonly Stopwatch                     diagnosticChannelExhaustedTime             = new Stopwatch();
		private readonly RecorderSession               recorderSession                            = new RecorderSession();
		private readonly ILogger                       logger;
		private readonly Stopwatch                     stopwatch                                  = new Stopwatch();
		private          IList<ChannelDataInfo>        channelDataInformation;
		private          string                        connectionInformation;
		private          long                          dataFrequency;
		private          long                          diagnosticChannelTimestamp;
		private          bool                          isSessionClosed;
		private          bool                          isSessionIdentifierProcessingRequired;
		private          uint                          periodicTimestampErrorCount;
		private          long                          previousTimestamp;
		private          string                        sessionIdentifier;

		public ProcessData(ILogger logger)
		{
			this.logger = logger;
			this.Initialise();
		}

		public Dictionary<IList<uint>, string> ChannelToParamIdForSessionIdentifier { private get; set; }

		public bool IsRecording { get; set; }

		private bool IsSessionIdentifierUpdateRequired
		{
			get
			{
				return this.isSessionIdentifierProcessingRequired && this.sessionIdentifier.Contains("$") &&
				       (this.stopwatch.ElapsedMilliseconds >= SessionIdentifierChange5SecTimeout);
			}
		}

		public SessionKey SessionKey { get; private set; }

		/// <summary>
		///     Add <paramref name="messageData" /> to channels.
		/// </summary>
		/// <param name="messageData">It contains ddi from capture message with timestamp at the start - DDIs.bin</param>
		public void AddDataMessage(byte[] messageData)
		{
			this.dataMessagesQueue.Enqueue(messageData);
		}

		/// <summary>
		///     Add the queued data messages to the channels while recording.
		/// </summary>
		/// <param name="channelDataInfo">Channel layout of the data messages.</param>
		/// <param name="token">Stops the processing when cancelled.</param>
		public void AddDataToChannels(IList<ChannelDataInfo> channelDataInfo, CancellationToken token)
		{
			this.channelDataInformation = channelDataInfo;
			//All are same frequency data. so take the fist one.
			long frequency = 0;

			foreach (var channelData in channelDataInfo)
			{
				if (frequency == 0)
				{
					frequency     = channelData.ChannelFrequency;
					this.dataFrequency = channelData.ChannelFrequency;
				}
				else if (frequency != channelData.ChannelFrequency)
				{
					this.logger.Warning("All the channels doesn't appear at same frequency {0}.", this.dataFrequency);
				}
			}

			while (this.IsRecording && !token.IsCancellationRequested)
			{
				if (this.dataMessagesQueue.TryDequeue(out var messageData) && messageData != null)
				{
					var numBufferedMessages = (uint)this.dataMessagesQueue.Count;
					this.AddData(messageData, numBufferedMessages);
				}
				else
				{
					Thread.Sleep(10);
				}
			}
		}


		/// <summary>
		///     Add lap if there is no lap marker in the config.
		/// </summary>
		public void AddLap(long startTime, short number, byte triggerSource, string name, bool countForFastestLap)
		{
			this.recorderSession.AddLap(startTime, number, triggerSource, name, countForFastestLap);
		}

		/// <summary>
		///     Add last dataMessages to the channels.
		///     Publish all the pending packets in upload mode
		///     dispose if any live connection is alive
		/// </summary>
		public void Close()
		{
			if (this.isSessionClosed)
			{
				return;
			}

			this.isSessionClosed = true;
			this.IsRecording     = false;

			this.sessionIdentifier = string.Empty;
			this.ChannelToParamIdForSessionIdentifier?.Clear();

			//If the session is closed before all the channel data is added to the recorder.
			while (this.dataMessagesQueue.TryDequeue(out var messageData))
			{
				if (messageData != null)
				{
					var numBufferedMessages = (uint)this.dataMessagesQueue.Count;
					this.AddData(messageData, numBufferedMessages);
				}
			}

			if (this.recorderSession.LapCount == 0)
			{
				//No lap added by any other source. Add the lap here.
				this.recorderSession.AddLap(this.recorderSession.StartTime, 1, TriggerSourceStart, DefaultOutLapName, false);
			}

			this.recorderSession.EndDataAndCloseSession();
			this.stopwatch.Stop();

			this.diagnosticChannelExhaustedTime?.Stop();

			this.Initialise();
		}

		public void CreateSession(string connection, string sessionIdFormat)
		{
			if (string.IsNullOrEmpty(sessionIdFormat))
			{
				//Default value. Expand default for consistency
				this.sessionIdentifier                = "<Untitled>";
				this.isSessionIdentifierProcessingRequired = false;
			}
			else
			{
				this.sessionIdentifier = FormatSessionIdentifier.FormatDateInSessionIdentifier(sessionIdFormat);

				if (this.sessionIdentifier.Contains("$"))
				{
					this.isSessionIdentifierProcessingRequired = true;
				}
			}

			this.SessionKey = new SessionKey(Guid.NewGuid());

			this.recorderSession.CreateSession(connection, this.SessionKey, this.sessionIdentifier, DateTime.Now, "Session");

			this.connectionInformation = connection;
			this.isSessionClosed       = false;
			this.stopwatch.Reset();
		}

		public static long GetTimestamp(byte[] buffer)
		{
			var timestampArray = new byte[TimestampPosition];
			Buffer.BlockCopy(buffer, 0, timestampArray, 0, TimestampPosition);

			if (!BitConverter.IsLittleEndian)
				Array.Reverse(timestampArray);

			var timestampNanoSec = BitConverter.ToDouble(timestampArray, 0) * ConvertSecIntoNanoSec;
			return (long)timestampNanoSec;
		}

		public void RemoveSession()
		{
			if (this.recorderSession.RemoveSession(this.SessionKey, this.connectionInformation))
			{
				this.logger.Warning("Session {0} is removed from database {1} due to exception in config processing.", this.SessionKey, this.connectionInformation);
			}
		}

		public void UseConfigSet(string configSetName)
		{
			this.recorderSession.UseLoggingConfigurationSet(configSetName);
			this.stopwatch.Start();
			this.previousTimestamp = 0;
		}

		/// <summary>
		///     Add <paramref name="dataMessage" /> to channels.
		/// </summary>
		/// <param name="dataMessage">It contains ddi from capture message with timestamp at the start.</param>
		/// <param name="pendingPackets">Number of packets left in the queue.</param>
		private void AddData(byte[] dataMessage, uint pendingPackets)
		{
			if (dataMessage == null)
				return;

			var timestamp = GetTimestamp(dataMessage);

			this.ValidateTimestamp(timestamp);

			var searchForIdentifierChanges = this.IsSessionIdentifierUpdateRequired;
			var onChangeIdentifierValue    = searchForIdentifierChanges;
			var modifiedSessionIdentifier  = this.sessionIdentifier;
			var lastDiagnosticChannelId    = this.channelDataInformation[this.channelDataInformation.Count - 1].ChannelId + 1;

			foreach (var dataInfo in this.channelDataInformation)
			{
				var numBytes = dataInfo.NumBits / BitsInByte;

				if ((dataInfo.NumBits % BitsInByte) > 0)
					numBytes++;

				var data = new byte[numBytes];

				Buffer.BlockCopy(dataMessage, (int)dataInfo.StartByte, data, 0, (int)numBytes);

				if (dataInfo.NumBits < BitsInByte)
				{
					var mask = Convert.ToByte(GenericApis.CalculateMask(dataInfo.NumBits, dataInfo.StartBit));
					mask &= data[0];
					data[0] = (byte)(mask >> (int)dataInfo.StartBit);
				}

				this.recorderSession.AddChannelData(dataInfo.ChannelId, timestamp, 1, data);

				if (searchForIdentifierChanges)
				{
					this.UpdateSessionIdentifier(dataInfo, data, ref modifiedSessionIdentifier);

					//We don't need to traverse once the session identifier does not contain $
					if (!modifiedSessionIdentifier.Contains("$"))
						searchForIdentifierChanges = false;
				}
			}

			//Capture last diagnostic information. It will be same for all the channel.
			this.AddDiagnosticChannelData(pendingPackets, timestamp, lastDiagnosticChannelId);

			if (!onChangeIdentifierValue)
				return;

			this.recorderSession.UpdateSessionIdentifier(modifiedSessionIdentifier);

			//Start capturing again for session id change.
			this.stopwatch.Restart();
		}

		/// <summary>
		///     Add one row to each of the three diagnostics channels: pending packets, periodic timestamp error count and timestamp in seconds.
		/// </summary>
		/// <param name="pendingPackets">number of packets left in the queue to process. unsigned int 32</param>
		/// <param name="timestampNanoseconds">TimeStamp</param>
		/// <param name="pendingPacketChannelId">Channel Id</param>
		private void AddDiagnosticChannelData(uint pendingPackets, long timestampNanoseconds, uint pendingPacketChannelId)
		{
			this.UpdateDiagnosticChannelTimestamp(timestampNanoseconds);

			var pendingPacketChannelDataInBytes = BitConverter.GetBytes(pendingPackets);
			this.AddDiagnosticRowChannelData(pendingPacketChannelId, this.diagnosticChannelTimestamp, pendingPacketChannelDataInBytes);

			var periodicTimestampErrorCountChannelDataInBytes = BitConverter.GetBytes(this.periodicTimestampErrorCount);
			this.AddDiagnosticRowChannelData(pendingPacketChannelId + 1, this.diagnosticChannelTimestamp, periodicTimestampErrorCountChannelDataInBytes);

			var timestampInSecondsChannelDataInBytes = BitConverter.GetBytes(this.diagnosticChannelTimestamp / ConvertSecIntoNanoSec);
			this.AddDiagnosticRowChannelData(pendingPacketChannelId + 2, this.diagnosticChannelTimestamp, timestampInSecondsChannelDataInBytes);
		}

		private void AddDiagnosticRowChannelData(uint pendingPacketChannelId, long timestamp, byte[] periodicTimestampErrorCountChannelDataInBytes)
		{
			var channelIds = new List<uint>
			{
				pendingPacketChannelId
			};

			this.recorderSession.AddRowData(timestamp, channelIds, periodicTimestampErrorCountChannelDataInBytes);
		}

		private void Initialise()
		{
			this.dataFrequency                = 0;
			this.periodicTimestampErrorCount = 0;
			this.diagnosticChannelTimestamp  = 0;
		}

		private void UpdateDiagnosticChannelTimestamp(long timestamp)
		{
			if (this.diagnosticChannelTimestamp == 0)
			{
				this.diagnosticChannelTimestamp = timestamp;
				this.diagnosticChannelExhaustedTime.Restart();
			}
			else
			{
				//Packets are always increasing. But some scenarios - late packets lead to same time stamp.
				//So calculate own timestamp to have a uniformity.
				this.diagnosticChannelTimestamp = this.recorderSession.StartTime + this.diagnosticChannelExhaustedTime.ElapsedNanoseconds();
			}

			Trace.WriteLine($"{timestamp}       {this.diagnosticChannelTimestamp}");
		}

		private void UpdateSessionIdentifier(ChannelDataInfo dataInfo, byte[] channelDataInBytes, ref string modifiedSessionId)
		{
			var any = false;

			foreach (var pair in this.ChannelToParamIdForSessionIdentifier)
			{
				//For given Channel Id, find whether it exists in the Key collection
				if (pair.Key.Any(eachChannelIds => eachChannelIds == dataInfo.ChannelId))
				{
					var key = "$" + pair.Value + "$";

					//Session identification can contain only following
					switch (dataInfo.ChannelDataType)
					{
						case DataType.Packed:
						case DataType.Char:
							any = true;
							modifiedSessionId = modifiedSessionId.Replace(key, channelDataInBytes[0].ToString());
							break;

						case DataType.UShort:
							any = true;
							modifiedSessionId = modifiedSessionId.Replace(key, BitConverter.ToUInt16(channelDataInBytes, 0).ToString());
							break;

						case DataType.Short:
							any = true;
							modifiedSessionId = modifiedSessionId.Replace(key, BitConverter.ToInt16(channelDataInBytes, 0).ToString());
							break;

						case DataType.UInt:
							any = true;
							modifiedSessionId = modifiedSessionId.Replace(key, BitConverter.ToUInt32(channelDataInBytes, 0).ToString());
							break;

						case DataType.Int:
							any = true;
							modifiedSessionId = modifiedSessionId.Replace(key, BitConverter.ToInt32(channelDataInBytes, 0).ToString());
							break;

						case DataType.TripleFloat:
						case DataType.Float:
							any = true;
							modifiedSessionId = modifiedSessionId.Replace(key, BitConverter.ToSingle(channelDataInBytes, 0).ToString("F2"));
							break;

						case DataType.Double:
							any = true;
							modifiedSessionId = modifiedSessionId.Replace(key, BitConverter.ToDouble(channelDataInBytes, 0).ToString("F2"));
							break;

						default: throw new ArgumentOutOfRangeException();
					}
				}

				//Modify only if the channel data is contained in ChannelToParamIdForSessionIdentifier
				if (any)
					return;
			}
		}

		private void ValidateTimestamp(long timestamp)
		{
			if (this.previousTimestamp == 0)
			{
				this.previousTimestamp = timestamp;
				return;
			}

			var timeDifference = timestamp - this.previousTimestamp;

			if (timeDifference != this.dataFrequency)
			{
				this.periodicTimestampErrorCount += 1;
				this.logger.Warning("Data is not coming periodically @ {0} nano seconds. CurrentTimestamp: {1} PreviousTimestamp: {2} TimeDifference: {3}", this.dataFrequency, timestamp, this.previousTimestamp, timeDifference);
			}

			this.previousTimestamp = timestamp;
		}
	}
}
