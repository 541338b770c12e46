/*
 * Converts a synchro data DTO, which carries one sample column plus a start time and intervals,
 * into a SynchroData container whose column list always has exactly one double-typed SampleColumn.
 */
#region

using System.Diagnostics.CodeAnalysis;
using MELRONIX.DataPlatforms.Contracts.EngineeringConversion;
using MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Contracts;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;
using DoubleSample = MELRONIX.DataPlatforms.Contracts.EngineeringConversion.DoubleSample;

#endregion

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Factories;

internal class SynchroDataPacketContainerFactory : IPacketContainerFactory<SynchroDataPacketDto>
{
    public IPacketContainer Create(SynchroDataPacketDto packet)
    {
        // In this file the alias DoubleSample names the DTO sample, so the recorder sample is
        // spelled out in full. The single column is wrapped in a one-item list and projected
        // lazily, converting each data status as it goes.
        IEnumerable<IEnumerable<MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.DoubleSample>> allColumnValues =
            new List<SampleColumnDto> { packet.SampleColumn }.Select(sampleColumnDto =>
                sampleColumnDto.Values.Select(j =>
                    new MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples.DoubleSample(j.Value,
                        j.DataStatus.ConvertDataStatus())));

        // ToList runs the deferred projections: the outer call yields one SampleColumn and the
        // inner call copies all its samples, so 6 DTO values give one column of 6.
        List<SampleColumn> allSampleColumns = allColumnValues
            .Select(values => new SampleColumn(SampleType.Double, values.ToList())).ToList();

        SynchroData synchroData = new(packet.StartTime, packet.Intervals, allSampleColumns, false,
            packet.ParameterIdentifiers);

        return new PacketContainer<SynchroData>(packet.DataSource, packet.SessionKey, "SynchroData",
            synchroData, "USBLogger");
    }
}
