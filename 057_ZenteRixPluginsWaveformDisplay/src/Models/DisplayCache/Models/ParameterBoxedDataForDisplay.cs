/*
 * Keeps three parallel arrays of scaled maximums, scaled minimums and sample statuses for one
 * parameter trace, all sized to BoxedArrayLength. Callers grow the arrays to the size they need
 * with GrowBoxedArrays, fill them through the array properties, then record the sample count and
 * drawing offset.
 */
using System;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterPropertyCache;
using SELNEVO.Core;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models
{
    internal sealed class ParameterBoxedDataForDisplay : IParameterBoxedDataForDisplay
    {
        public ParameterBoxedDataForDisplay()
        {
            // All three arrays start at 2000 entries, matching BoxedArrayLength.
            BoxedArrayLength = 2000;
            boxedScaledMaxs = new double[2000];
            boxedScaledMins = new double[2000];
            boxedSampleStatus = new DataStatusType[2000];
        }

        public int BoxedArrayLength { get; private set; }

        private DataStatusType[] boxedSampleStatus;
        public DataStatusType[] BoxedSampleStatus
        {
            get
            {
                return boxedSampleStatus;
            }
        }

        private double[] boxedScaledMaxs;
        public double[] BoxedScaledMaxs
        {
            get
            {
                return boxedScaledMaxs;
            }
        }

        private double[] boxedScaledMins;
        public double[] BoxedScaledMins
        {
            get
            {
                return boxedScaledMins;
            }
        }

        public Guid InstanceIdentifier { get; set; }

        public IParameterTraceProperties ParameterProperties { get; set; }

        public int SampleCount { get; private set; }

        public int SamplesToOffsetWhenDrawing { get; private set; }

        public void Clear()
        {
            // Only the arrays are dropped; BoxedArrayLength, SampleCount and
            // SamplesToOffsetWhenDrawing keep their values.
            boxedScaledMaxs = null;
            boxedScaledMins = null;
            boxedSampleStatus = null;
        }

        public int GrowBoxedArrays(int sizeRequired)
        {
            // The length grows from its current value in steps of 500 and never shrinks; for
            // example, 2000 with sizeRequired 3200 becomes 3500.
            int currentBoxedArrayLength = BoxedArrayLength;
            while (currentBoxedArrayLength < sizeRequired)
            {
                currentBoxedArrayLength += 500;
            }

            // The cap means the returned length can be below sizeRequired (12000 yields 10500), so
            // callers must rely on the returned value.
            if (currentBoxedArrayLength > 10500)
            {
                currentBoxedArrayLength = 10500;
            }

            // Array.Resize keeps existing entries up to the new length, and the resize is skipped
            // when the length is unchanged.
            if (currentBoxedArrayLength != BoxedArrayLength)
            {
                BoxedArrayLength = currentBoxedArrayLength;
                Array.Resize<double>(ref boxedScaledMaxs, currentBoxedArrayLength);
                Array.Resize<double>(ref boxedScaledMins, currentBoxedArrayLength);
                Array.Resize<DataStatusType>(ref boxedSampleStatus, currentBoxedArrayLength);
            }
            
            return BoxedArrayLength;
        }

        public void UpdateSampleAndSkipCount(int sampleCount, int samplesToSkip)
        {
            // Both values are stored as given, with no check against BoxedArrayLength.
            SampleCount = sampleCount;
            SamplesToOffsetWhenDrawing = samplesToSkip;
        }
    }
}
