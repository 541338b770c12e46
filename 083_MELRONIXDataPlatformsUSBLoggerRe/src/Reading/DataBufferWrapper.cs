/*
 * Turns a quad record into a DataBuffer. Starting records become METADATA_ONLY buffers, stopping
 * records become STOP_RECORDING_SESSION buffers, and any other record becomes a PACKET buffer
 * carrying its content with the bytes of each 16-bit word swapped. Every buffer is stamped with
 * the configured data source and a timestamp from GetDateTimeOffsetAtMidnight applied to the
 * current time.
 */
using MELRONIX.DataPlatforms.Abstractions;
using MELRONIX.DataPlatforms.Contracts.Base;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading.Configs;
using RecordDataType = MELRONIX.DataPlatforms.Contracts.EngineeringConversion.Enumerations.RecordDataType;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading;

internal class DataBufferWrapper
{
    private readonly UsbLoggerReaderConfig usbLoggerReaderConfig;
    private readonly ITimestampUtilities timeStampUtilities;

    public DataBufferWrapper(UsbLoggerReaderConfig usbLoggerReaderConfig, ITimestampUtilities timestampUtilities)
    {
        this.usbLoggerReaderConfig = usbLoggerReaderConfig;
        timeStampUtilities = timestampUtilities;
    }

    public DataBuffer Wrap((int quadRecordCountToSend, QuadRecord quadRecord) data)
    {
        // Type patterns are tried in order, and any record that is neither a starting nor a
        // stopping record falls to the packet case.
        switch (data.quadRecord)
        {
            case StartingSessionRecord:
                return new DataBuffer
                {
                    RecordDataType = RecordDataType.METADATA_ONLY,
                    SessionKey = data.quadRecord.SessionKey.ToString(),
                    DataSource = usbLoggerReaderConfig.DataSource,
                    TimestampEpoch = timeStampUtilities.GetDateTimeOffsetAtMidnight(DateTimeOffset.Now),
                };

            case StoppingSessionRecord:
                return new DataBuffer
                {
                    RecordDataType = RecordDataType.STOP_RECORDING_SESSION,
                    SessionKey = data.quadRecord.SessionKey.ToString(),
                    DataSource = usbLoggerReaderConfig.DataSource,
                    TimestampEpoch = timeStampUtilities.GetDateTimeOffsetAtMidnight(DateTimeOffset.Now),
                };

            default:
                // Each packet buffer declares one package with no leader or trailer, its lengths
                // equal the content length, and its package id is the record's sequence number.
                // The several DateTime.Now reads can differ slightly from one another.
                return new DataBuffer
                {
                    SessionKey = data.quadRecord.SessionKey.ToString(),

                    // reverse the byte-order of each word
                    Buffer = SwapWordBytes(data.quadRecord.Content),

                    NumPackageStructs = 1,
                    PackageDataLength = data.quadRecord.Content.Length,
                    PackageId = data.quadRecord.SequenceNumber,

                    PackageLeaderLength = 0,
                    PackageTrailerLength = 0,

                    ReceiveAtDecodingEndpointTime = DateTime.Now,

                    RecordDataType = RecordDataType.PACKET,
                    StreamingTime = DateTime.Now,
                    TelemSyncHeader = false,

                    TimeSinceStart = DateTime.Now.Ticks,

                    TotalDataLength = data.quadRecord.Content.Length,

                    DataSource = usbLoggerReaderConfig.DataSource,
                    TimestampEpoch = timeStampUtilities.GetDateTimeOffsetAtMidnight(DateTimeOffset.Now),
                };
        }
    }

    /// <summary>
    /// Swaps each byte pair, so [0x01,0x02,0x03,0x04] becomes [0x02,0x01,0x04,0x03]. With an odd
    /// length, the last index+1 is out of range and the loop throws.
    /// </summary>
    private static byte[] SwapWordBytes(byte[] originalBytes)
    {
        var buffer = new byte[originalBytes.Length];

        for (var index = 0; index < originalBytes.Length; index += 2)
        {
            buffer[index] = originalBytes[index + 1];
            buffer[index + 1] = originalBytes[index];
        }

        return buffer;
    }
}
