/*
 * Converts an OpenData synchro data packet into the core SynchroData, turning each sample column
 * into a SampleColumn of the matching sample type with mapped statuses. Each column fills exactly
 * one of four list slots in the SampleColumn constructor, in the order double, int32, bool,
 * string, and leaves the other three null. The packet's data format then decides whether a format
 * identifier or an explicit parameter identifier list is passed on.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Data;

internal class SynchroDataFactory : ISynchroDataFactory
{
    public SynchroData Create(MA.Streaming.OpenData.SynchroDataPacket packet)
    {
        var columns = new List<SampleColumn>();

        // A column whose oneof case is none of the four handled ones, such as an unset column, is
        // skipped silently, so the result can have fewer columns than the packet.
        foreach (var column in packet.Columns)
            switch (column.ListCase)
            {
                // Status goes through ToCoreDataStatus, so a sample with an unmapped status makes
                // the whole packet conversion throw.
                case MA.Streaming.OpenData.SampleColumn.ListOneofCase.DoubleSamples:
                    columns.Add(new SampleColumn(SampleType.Double,
                            column.DoubleSamples.Samples.Select(x => new DoubleSample(x.Value, x.Status.ToCoreDataStatus()))
                                .ToList(), null, null,
                            null));
                    break;
                case MA.Streaming.OpenData.SampleColumn.ListOneofCase.Int32Samples:
                    columns.Add(new SampleColumn(SampleType.Int32, null,
                            column.Int32Samples.Samples
                                .Select(x => new Int32Sample(x.Value, x.Status.ToCoreDataStatus())).ToList(),
                            null,
                            null));
                    break;
                case MA.Streaming.OpenData.SampleColumn.ListOneofCase.BoolSamples:
                    columns.Add(new SampleColumn(SampleType.Bool, null, null,
                            column.BoolSamples.Samples.Select(x => new BoolSample(x.Value, x.Status.ToCoreDataStatus()))
                                .ToList(),
                            null));
                    break;
                case MA.Streaming.OpenData.SampleColumn.ListOneofCase.StringSamples:
                    columns.Add(new SampleColumn(SampleType.String, null, null, null,
                            column.StringSamples.Samples
                                .Select(x => new StringSample(x.Value, x.Status.ToCoreDataStatus())).ToList()));
                    break;
            }

        // When HasDataFormatIdentifier is true, the identifier is passed and the parameter list is
        // null. Otherwise the list is passed and the identifier is null, so exactly one of the two
        // is set.
        return new SynchroData(packet.StartTime, packet.Intervals, columns, packet.DataFormat.HasDataFormatIdentifier,
            packet.DataFormat.HasDataFormatIdentifier ? null : packet.DataFormat.ParameterIdentifiers.ParameterIdentifiers,
            packet.DataFormat.HasDataFormatIdentifier ? packet.DataFormat.DataFormatIdentifier : null);
    }
}
