using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Models.XAxis.Models
{
    /// <summary>
    /// Candidate tick spacings in ascending order: time in seconds, distance in the axis unit.
    /// </summary>
    internal sealed class AxisIntervals
    {
        public readonly List<decimal> AllowedDistanceIntervals;
        public readonly List<decimal> AllowedTimeIntervals;

        public AxisIntervals()
        {
            // The list must stay sorted ascending, and the spacing labels beside it are only as
            // accurate as the values they annotate.
            this.AllowedTimeIntervals = new List<decimal>
            {
                0.00001m,
                0.00002m,
                0.00005m,
                0.0001m,
                0.0002m,
                0.0005m,
                0.001m,
                0.002m,
                0.005m, //5ms - works with small timeframes
                0.01m,
                0.02m,
                0.05m,
                0.1m,
                0.2m,
                0.5m,
                1m,
                2m,
                5m,
                10m,
                20m,    //works with a timeframe of 30 seconds
                30m,
                60m,    //works with a timeframe of 2 minutes 10 seconds
                120m,   //works with a timeframe of 4 minutes 20 seconds
                180m,   //works with a timeframe of 6 minutes 30 seconds
                240m,
                300m,    //works with a timeframe of 10 minutes 50 seconds
                360m,
                540m,
                720m,
                900m,
                1800m, //30 minutes
                3600m, //1 hour
                5400m,
                7200m,
                14400m,
                28800m,
                56600m,
                86400m,
                172800m,
                432000m,
                2592000m
            };

            this.AllowedDistanceIntervals = new List<decimal>
            {
                0.00001m,
                0.00002m,
                0.00005m,
                0.0001m,
                0.0002m,
                0.0005m,
                0.001m,
                0.002m,
                0.005m,
                0.01m,
                0.02m,
                0.05m,
                0.1m,
                0.2m,
                0.5m,
                1m,
                2m,
                5m, // Should work with most x-axis console ranges:  Ex: (from 0 m to 30.1 m).
                10m,
                25m,
                50m,
                75m,
                100m,
                250m,
                500m,
                1000m,
                1250m,
                1500m,
                2000m,
                2500m,
                5000m,
                7500m,
                10000m,
                25000m,
                50000m,
                100000
            };
        }
    }
}
