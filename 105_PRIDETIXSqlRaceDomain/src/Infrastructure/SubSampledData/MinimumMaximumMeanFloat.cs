/*
 * Holds one reduced sample as three floats: its minimum, maximum and mean. SampleSize gives the
 * twelve bytes that the three values occupy, and ToString prints them comma-separated in that
 * order.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData
{
    internal class MinimumMaximumMeanFloat
    {
        public MinimumMaximumMeanFloat(float min, float max, float mean)
        {
            Minimum = min;
            Maximum = max;
            Mean = mean;
        } 
        public const int SampleSize = 12; // sizeof(float) + sizeof(float) + sizeof(float)

        public float Minimum { get; private set; }
        public float Maximum { get; private set; }
        public float Mean { get; private set; }

        public override string ToString()
        {
            return $"{Minimum}, {Maximum}, {Mean}";
        }
    }
}
