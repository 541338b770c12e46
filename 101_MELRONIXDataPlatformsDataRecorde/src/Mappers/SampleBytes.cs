using System.Globalization;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Mappers
{
    /// <summary>
    /// The recorder's channels hold 32-bit floating point samples: each sample of a list is
    /// written as one, whatever its type (a bool as 1 or 0, a string as the number it spells, or
    /// NaN when it spells none).
    /// </summary>
    internal static class SampleBytes
    {
        public static float[] Values(SampleList samples)
        {
            return samples.SampleType switch
            {
                SampleType.Double => samples.DoubleSamples.Select(x => (float)x.Value).ToArray(),
                SampleType.Int32 => samples.Int32Samples.Select(x => (float)x.Value).ToArray(),
                SampleType.Bool => samples.BoolSamples.Select(x => x.Value ? 1f : 0f).ToArray(),
                SampleType.String => samples.StringSamples
                    .Select(x => float.TryParse(x.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : float.NaN)
                    .ToArray(),
                _ => throw new ArgumentOutOfRangeException(nameof(samples), samples.SampleType, null)
            };
        }

        public static byte[] ToBytes(IReadOnlyCollection<float> values)
        {
            var data = new byte[values.Count * sizeof(float)];
            var offset = 0;
            foreach (var value in values)
            {
                BitConverter.TryWriteBytes(data.AsSpan(offset), value);
                offset += sizeof(float);
            }

            return data;
        }
    }
}
