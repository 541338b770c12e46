/*
 * Turns a streaming PeriodicDataPacket into the recorder's PeriodicData. Each packet column
 * becomes a core SampleColumn tagged with its sample type. Of the four typed sample lists, only
 * the one matching that type is filled, and the other three are null. Every sample's status is
 * converted with ToCoreDataStatus. Columns keep their packet order, and the start time and
 * interval are copied as they are.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;
using MA.Streaming.OpenData;
using SampleColumn = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.SampleColumn;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Data;

internal class PeriodicDataFactory : IPeriodicDataFactory
{
    public PeriodicData Create(PeriodicDataPacket packet)
    {
        var list = new List<SampleColumn>();
        
        foreach (var colum in packet.Columns)
        {
            // ListCase tells which typed list a column holds. A column whose case matches none of
            // the four branches, such as one with no list set, is skipped, so the result can have
            // fewer columns than the packet.
            switch (colum.ListCase)
            {
                case MA.Streaming.OpenData.SampleColumn.ListOneofCase.DoubleSamples:
                    // The list arguments are positional in the order double, int32, bool, string.
                    // The filled list must sit in the slot that matches the SampleType given
                    // first.
                    list.Add(new SampleColumn(
                        MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.SampleType.Double,
                        colum.DoubleSamples.Samples.Select(x => new MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.DoubleSample(x.Value, x.Status.ToCoreDataStatus())).ToList(),
                        null,
                        null,
                        null));
                    break;
                case MA.Streaming.OpenData.SampleColumn.ListOneofCase.Int32Samples:
                    list.Add(new SampleColumn(
                        MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.SampleType.Int32,
                        null,
                        colum.Int32Samples.Samples.Select(x => new MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.Int32Sample(x.Value, x.Status.ToCoreDataStatus())).ToList(),
                        null,
                        null));
                    break;
                case MA.Streaming.OpenData.SampleColumn.ListOneofCase.BoolSamples:
                    list.Add(new SampleColumn(
                        MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.SampleType.Bool,
                        null,
                        null,
                        colum.BoolSamples.Samples.Select(x => new MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.BoolSample(x.Value, x.Status.ToCoreDataStatus())).ToList(),
                        null));
                    break;
                case MA.Streaming.OpenData.SampleColumn.ListOneofCase.StringSamples:
                    list.Add(new SampleColumn(
                        MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.SampleType.String,
                        null,
                        null,
                        null,
                        colum.StringSamples.Samples.Select(x => new MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.StringSample(x.Value, x.Status.ToCoreDataStatus())).ToList()));
                    break;
            }
        }
        // As with event data, the flag picks the identifier. With a data format identifier, the
        // parameter identifier list is null and the identifier is passed. Without one, the
        // parameter identifiers are passed and the data format identifier is null.
        return new PeriodicData(packet.StartTime, packet.Interval, list, packet.DataFormat.HasDataFormatIdentifier,
            packet.DataFormat.HasDataFormatIdentifier ? null : packet.DataFormat.ParameterIdentifiers.ParameterIdentifiers,
            !packet.DataFormat.HasDataFormatIdentifier ? null : packet.DataFormat.DataFormatIdentifier);
    }
}
