/*
 * Declares per-parameter display arrays for sample status and scaled minimums and maximums, with a
 * BoxedArrayLength property. GrowBoxedArrays takes a required size and returns an int. SampleCount
 * and SamplesToOffsetWhenDrawing are set together through UpdateSampleAndSkipCount.
 */
using System;
using SELNEVO.Core;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models
{ 
    internal interface IParameterBoxedDataForDisplay
    {
        int BoxedArrayLength { get; }
        DataStatusType[] BoxedSampleStatus { get; }
        double[] BoxedScaledMaxs { get; }
        double[] BoxedScaledMins { get; }
        Guid InstanceIdentifier { get; set; }
        IParameterTraceProperties ParameterProperties { get; set; }
        int SampleCount { get; }
        int SamplesToOffsetWhenDrawing { get; }

        void Clear();
        int GrowBoxedArrays(int sizeRequired);
        void UpdateSampleAndSkipCount(int sampleCount, int samplesToSkip);
    }
}
