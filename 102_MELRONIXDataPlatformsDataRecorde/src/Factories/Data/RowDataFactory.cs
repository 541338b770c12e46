/*
 * Turns a streaming RowDataPacket into the recorder's RowData. Each packet row becomes a core
 * SampleRow tagged with its sample type. Only the matching one of the four typed lists is filled,
 * and every sample status goes through ToCoreDataStatus. Row order is preserved, and the packet's
 * timestamps are passed on unchanged.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions.Factories.Data;
using MA.Streaming.OpenData;
using SampleRow = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.SampleRow;

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Data;

internal class RowDataFactory : IRowDataFactory
{
    public RowData Create(RowDataPacket packet)
    {
        var list = new List<SampleRow>();
        
        // The loop variable is named colum but walks the packet's rows.
        foreach (var colum in packet.Rows)
        {
            // Rows whose list case is none of the four handled types match no branch and are left
            // out, so the output may hold fewer rows than the packet.
            switch (colum.ListCase)
            {
                case MA.Streaming.OpenData.SampleRow.ListOneofCase.DoubleSamples:
                    // List slots are positional in the order double, int32, bool, string. Only the
                    // slot matching the SampleType is non-null.
                    list.Add(new SampleRow(
                        MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.SampleType.Double,
                        colum.DoubleSamples.Samples.Select(x => new MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.DoubleSample(x.Value, x.Status.ToCoreDataStatus())).ToList(),
                        null,
                        null,
                        null));
                    break;
                case MA.Streaming.OpenData.SampleRow.ListOneofCase.Int32Samples:
                    list.Add(new SampleRow(
                        MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.SampleType.Int32,
                        null,
                        colum.Int32Samples.Samples.Select(x => new MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.Int32Sample(x.Value, x.Status.ToCoreDataStatus())).ToList(),
                        null,
                        null));
                    break;
                case MA.Streaming.OpenData.SampleRow.ListOneofCase.BoolSamples:
                    list.Add(new SampleRow(
                        MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.SampleType.Bool,
                        null,
                        null,
                        colum.BoolSamples.Samples.Select(x => new MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.BoolSample(x.Value, x.Status.ToCoreDataStatus())).ToList(),
                        null));
                    break;
                case MA.Streaming.OpenData.SampleRow.ListOneofCase.StringSamples:
                    list.Add(new SampleRow(
                        MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.SampleType.String,
                        null,
                        null,
                        null,
                        colum.StringSamples.Samples.Select(x => new MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.StringSample(x.Value, x.Status.ToCoreDataStatus())).ToList()));
                    break;
            }
        }
        // Only one identifier is passed. When HasDataFormatIdentifier is true, the parameter
        // identifiers are null and the data format identifier is passed. When it is false, the
        // parameter identifier list is passed and the data format identifier is null.
        return new RowData(packet.Timestamps, list, packet.DataFormat.HasDataFormatIdentifier,
            packet.DataFormat.HasDataFormatIdentifier ? null : packet.DataFormat.ParameterIdentifiers.ParameterIdentifiers,
            !packet.DataFormat.HasDataFormatIdentifier ? null : packet.DataFormat.DataFormatIdentifier);
    }
}
