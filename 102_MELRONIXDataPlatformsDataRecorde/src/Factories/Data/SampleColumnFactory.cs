/*
 * Copies one open-data sample column into a core SampleColumn, with the branch chosen by which
 * list the column has set. Each branch walks its source samples in order and pairs every value
 * with its status, converted by ToCoreDataStatus. It places the resulting list in the constructor
 * slot for its type and leaves the other three slots null. For example, a column holding three
 * Int32 samples yields SampleType.Int32 with a three-item list in the second slot and null in the
 * double, bool and string slots.
 */
#region Imports

using System;
using System.Collections.Generic;

using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

using OpenDataSampleColumn = MA.Streaming.OpenData.SampleColumn;

#endregion

namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Factories.Data;

#region Factory

internal static class SampleColumnFactory
{
    #region Methods

    /// <summary>
    /// Output order matches input order, so sample i in the result came from source index i. An
    /// empty source list gives an empty, non-null list in its slot.
    /// </summary>
    public static SampleColumn CreateSampleColumn(OpenDataSampleColumn sampleColumn)
    {
        switch (sampleColumn.ListCase)
        {
            case OpenDataSampleColumn.ListOneofCase.DoubleSamples:
                // Capacity is taken from the source count, so the list never has to grow while it
                // is filled.
                var doubleSamples = new List<DoubleSample>(sampleColumn.DoubleSamples.Samples.Count);
                for (var i = 0; i < sampleColumn.DoubleSamples.Samples.Count; i++)
                {
                    doubleSamples.Add(new DoubleSample(sampleColumn.DoubleSamples.Samples[i].Value, sampleColumn.DoubleSamples.Samples[i].Status.ToCoreDataStatus()));
                }
                return new SampleColumn(SampleType.Double, doubleSamples, null, null, null);

            case OpenDataSampleColumn.ListOneofCase.Int32Samples:
                var int32Samples = new List<Int32Sample>(sampleColumn.Int32Samples.Samples.Count);
                for (var i = 0; i < sampleColumn.Int32Samples.Samples.Count; i++)
                {
                    int32Samples.Add(new Int32Sample(sampleColumn.Int32Samples.Samples[i].Value, sampleColumn.Int32Samples.Samples[i].Status.ToCoreDataStatus()));
                }
                return new SampleColumn(SampleType.Int32, null, int32Samples, null, null);

            case OpenDataSampleColumn.ListOneofCase.BoolSamples:
                var boolSamples = new List<BoolSample>(sampleColumn.BoolSamples.Samples.Count);
                for (var i = 0; i < sampleColumn.BoolSamples.Samples.Count; i++)
                {
                    boolSamples.Add(new BoolSample(sampleColumn.BoolSamples.Samples[i].Value, sampleColumn.BoolSamples.Samples[i].Status.ToCoreDataStatus()));
                }
                return new SampleColumn(SampleType.Bool, null, null, boolSamples, null);

            case OpenDataSampleColumn.ListOneofCase.StringSamples:
                var stringSamples = new List<StringSample>(sampleColumn.StringSamples.Samples.Count);
                for (var i = 0; i < sampleColumn.StringSamples.Samples.Count; i++)
                {
                    stringSamples.Add(new StringSample(sampleColumn.StringSamples.Samples[i].Value, sampleColumn.StringSamples.Samples[i].Status.ToCoreDataStatus()));
                }
                return new SampleColumn(SampleType.String, null, null, null, stringSamples);

            // Reached when the column has no list set or a list case this switch does not handle.
            // The exception carries the actual list case as its value.
            default:
                throw new ArgumentOutOfRangeException(nameof(sampleColumn), sampleColumn.ListCase, "Unknown sample column type");
        }
    }

    #endregion
}

#endregion
