/*
 * Converts a periodic data DTO into a PeriodicData container column by column, mapping each
 * engineering-conversion sample to a recorder DoubleSample with its data status converted. Column
 * order and sample order are kept, so two DTO columns of 3 and 5 values give two SampleColumns of
 * 3 and 5 samples.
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

internal sealed class PeriodicDataPacketContainerFactory : IPacketContainerFactory<PeriodicDataPacketDto>
{
    public IPacketContainer Create(PeriodicDataPacketDto packet)
    {
        int columnLength = packet.Columns.Length;
        SampleColumn[] sampleColumns = new SampleColumn[columnLength];
        for (int columnIndex = 0; columnIndex < columnLength; columnIndex++)
        {
            SampleColumnDto sampleColumnDto = packet.Columns[columnIndex];

            int columnLength1 = sampleColumnDto.Values.Length;
            DoubleSample[] doubleSamples = new DoubleSample[columnLength1];
            for (int sampleIndex = 0; sampleIndex < columnLength1; sampleIndex++)
            {
                // Two DoubleSample types meet here: the fully qualified one is the DTO sample
                // being read, and the alias names the recorder sample being built.
                global::MELRONIX.DataPlatforms.Contracts.EngineeringConversion.DoubleSample periodicDataPacketDtoValue =
                    sampleColumnDto.Values[sampleIndex];
                DoubleSample doubleSample = new(periodicDataPacketDtoValue.Value,
                    periodicDataPacketDtoValue.DataStatus.ConvertDataStatus());

                doubleSamples[sampleIndex] = doubleSample;
            }

            // The filled array is copied into a List before it is wrapped as a double-typed
            // SampleColumn.
            List<DoubleSample> doubleSampleList = new List<DoubleSample>(doubleSamples);
            SampleColumn sampleColumn = new(SampleType.Double, doubleSampleList);

            sampleColumns[columnIndex] = sampleColumn;
        }

        PeriodicData periodicData = new(packet.StartTime, packet.Interval, sampleColumns, false,
            packet.ParameterIdentifiers);

        // The container carries the DTO's data source and session key, along with fixed type and
        // origin strings.
        return new PacketContainer<PeriodicData>(packet.DataSource, packet.SessionKey, "PeriodicData",
            periodicData, "USBLogger");
    }
}
