/*
 * Turns a row data DTO into a RowData container holding one row. Every value in the DTO row
 * becomes a recorder DoubleSample with its data status converted, in the same order.
 */
#region

using System.Diagnostics.CodeAnalysis;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using DoubleSample = MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.DoubleSample;

#endregion

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Factories;

internal sealed class RowDataPacketContainerFactory : IPacketContainerFactory<RowDataPacketDto>
{
    public IPacketContainer Create(RowDataPacketDto packet)
    {
        DoubleSample[] doubleSamples = new DoubleSample[packet.Row.Values.Length];

        for (int i = 0; i < packet.Row.Values.Length; i++)
        {
            global::MELRONIX.DataPlatforms.Contracts.EngineeringConversion.DoubleSample doubleSample = packet.Row.Values[i];
            doubleSamples[i] = new DoubleSample(doubleSample.Value,
                doubleSample.DataStatus.ConvertDataStatus());
        }

        // The list always holds exactly one double-typed row, whatever the number of values, so a
        // row of 4 values gives one SampleRow of 4 samples.
        List<SampleRow> rowSamples =
            [
                new SampleRow(
                    SampleType.Double,
                    doubleSamples)
            ]
            ;

        // The timestamp list likewise has a single entry, the DTO's timestamp, matching the single
        // row.
        RowData rowData = new([packet.Timestamp], rowSamples, false,
            packet.ParameterIdentifiers);

        return new PacketContainer<RowData>(packet.DataSource, packet.SessionKey, "RowData", rowData, "USBLogger");
    }
}
